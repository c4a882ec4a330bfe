/*
 * Shows the character this component is attached to on the minimap, redrawing it on every update
 * through DisplayEnemyCharacter.
 */
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
    [Component("Game Specific/Character/Enhancements/Hunter/Hunter Followed on Radar Enemy"), KeepInHeadlessMode(false)]
    class HunterFollowedOnRadarEnemy : Component
    {
        public enum HunterRadarState
        {
            WaitingForInitDelay,
            DisplayingHuntedEnemy
        }
        private Time timer;
        private HunterEnhancementComponent HunterEnhancement;
        private MinimapComponent minimap;
        private CharacterComponent enemy;

        /// <summary>
        /// Must be called before the first update, since each update uses the minimap and the
        /// character found here on the same object.
        /// </summary>
        public void Initialize(HunterEnhancementComponent enhancement, MinimapComponent minimap)
        {
            this.minimap = minimap;
            HunterEnhancement = enhancement;
            enemy = GetComponent<CharacterComponent>();
            timer = Time.Zero;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            DisplayEnemyOnRadar();
        }

        private void DisplayEnemyOnRadar()
        {
            minimap.DisplayEnemyCharacter(enemy, false, false, false);
        }
    }
}

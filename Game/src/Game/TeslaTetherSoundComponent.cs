/*
 * Plays the tether shot sound each time the sibling tesla tether enhancement fires, choosing the
 * first-person sound for the player's own character and the third-person sound otherwise.
 */
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
    [Ixtarex.Engine.KeepInHeadlessMode(false), Ixtarex.Engine.Component("Game Specific/Character/Enhancements/TeslaTether/TeslaTetherSound", false)]
    public class TeslaTetherSoundComponent : Ixtarex.Engine.Component, IFastAccess
    {
        [Sound]
        public string TetherShotFirstPerson { get; set; }
        [Sound]
        public string TetherShotThirdPerson { get; set; }

        private TeslaTetherEnhancementComponent teslaEnhancement;

        protected override void OnCreate()
        {
            base.OnCreate();

            teslaEnhancement = GetComponent<TeslaTetherEnhancementComponent>();

            teslaEnhancement.ShotFiredEvent += OnShotFiredEvent;
        }

        private void OnShotFiredEvent()
        {
            if (IsFirstPersonSound(teslaEnhancement.Character))
            {
                World.Audio.PlaySound(GameObject, TetherShotFirstPerson);
            }
            else
            {
                World.Audio.PlaySound(GameObject, TetherShotThirdPerson);
            }
        }

        /// <summary>
        /// A missing character counts as not the player, so the third-person sound plays.
        /// </summary>
        private bool IsFirstPersonSound(CharacterComponent character)
        {
            return character != null && character.IsPlayer;
        }

        /// <summary>
        /// Unsubscribes so the enhancement no longer calls into a destroyed component.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            teslaEnhancement.ShotFiredEvent -= OnShotFiredEvent;
        }
    }
}

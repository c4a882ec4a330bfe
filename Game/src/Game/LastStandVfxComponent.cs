/*
 * Plays the revive visual effect on the character. The character reference arrives through the
 * last-stand setup event, and each revive adds ReviveVfx as a status effect through that
 * character's effect manager.
 */
using Ixtarex.Engine;
using Ixtarex.Util;
using Ixtarex.Aspects;

namespace Game
{
    /// <summary>
    /// Used to manage and instantiate the vfxs for last stand
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/Character/Enhancements/Last Stand Vfx", false)]
    public class LastStandVfxComponent : Component
    {
        [FileName("All", "*.*")]
        public string ReviveVfx { get; set; }

        private CharacterComponent character;

        protected override void OnCreate()
        {
            base.OnCreate();
            var lastStand = GetComponent<LastStandEnhancementComponent>();

            lastStand.CharacterSetupEvent += OnCharacterSetup;
            lastStand.ReviveEvent += AddReviveEffect;
        }

        private void OnCharacterSetup(CharacterComponent character)
        {
            this.character = character;
        }

        /// <summary>
        /// Relies on the setup event having fired first, because until then character is still
        /// null.
        /// </summary>
        private void AddReviveEffect()
        {
            character.GetComponent<CharacterEffectManagerComponent>().AddCharacterStatusEffect(ReviveVfx, false);
        }
    }
}

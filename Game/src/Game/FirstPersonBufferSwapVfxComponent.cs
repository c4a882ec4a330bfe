/*
 * Drives first-person visual effects for the buffer-swap enhancement. Setup stores the
 * enhancement, and StartEnhancing then subscribes to the character's swap-ended and healing events
 * and to the enhancement's swap-back event; StopEnhancing removes those handlers, so Setup must
 * run before either. A gun effect spawns when a swap ends on the special weapon and stops on
 * swapping back, while pistol healing adds a HUD effect.
 */
using Ixtarex.Engine;
using Ixtarex.Util;
using System;

namespace Game
{
    [KeepInHeadlessMode(false)]
    public class FirstPersonBufferSwapVfxComponent : AbilityEvolutionVfxComponent, IFirstPersonCharacterEnhancementCompanion
    {
        private BufferSwapEnhancementComponent _weaponSwap;

        [FileName("All", "*.*")]
        [AbilityEvolutionPooledVfx(1, false, true)]
        public string HealthBonusHudVfxTemplate { get; set; }

        public CharacterComponent EnhancedCharacter { get { return weaponSwap.Character; } }


        BufferSwapEnhancementComponent weaponSwap
        {
            get { return _weaponSwap; }
            set
            {
                // The old value is captured before NotifySet overwrites the field, so listeners
                // receive both old and new enhancement, and only when NotifySet reports a change.
                var oldValue = _weaponSwap;
                if (NotifySet(ref _weaponSwap, value, "weaponSwap"))
                {
                    EnhancementSetEvent?.Invoke(this, new EnhancementSetEventArgs(oldValue, value));
                }
            }
        }

        protected override CharacterEnhancement Enhancement { get { return weaponSwap; } }

        protected override event EventHandler<EnhancementSetEventArgs> EnhancementSetEvent;

        public void Setup(CharacterEnhancement enhancement)
        {
            // The cast throws if the enhancement is any other type.
            weaponSwap = (BufferSwapEnhancementComponent)enhancement;
        }

        public void StartEnhancing(FirstPersonEnhancementManagerComponent firstPerson)
        {
            weaponSwap.Character.SwapWeaponEnded += OnBufferSwapEnded;
            weaponSwap.SwapToOriginalWeaponEvent += OnSwapToOriginalWeapon;
            weaponSwap.Character.Health.HealingReceivedEvent += OnHealingReceived;
        }

        public override void StopEnhancing()
        {
            base.StopEnhancing();
            weaponSwap.Character.SwapWeaponEnded -= OnBufferSwapEnded;
            weaponSwap.SwapToOriginalWeaponEvent -= OnSwapToOriginalWeapon;
            weaponSwap.Character.Health.HealingReceivedEvent -= OnHealingReceived;
        }

        private void OnBufferSwapEnded()
        {
            // The null check matters: with no special weapon and no current weapon, the equality
            // alone would still be true and spawn the effect.
            if (weaponSwap.SpecialWeapon != null && weaponSwap.Character.CurrentWeapon == weaponSwap.SpecialWeapon)
            {
                SpawnGunVfx(null);
            }
        }

        private void OnSwapToOriginalWeapon()
        {
            StopGunVfx(false);
        }

        private void OnHealingReceived(object sender, HealingReceivedEventArgs healingArgs)
        {           
            if (healingArgs.Healing.HealingType == Healing.Type.Pistol)
            {
                // Only healing of the pistol type adds the HUD template to the abilities effect
                // object.
                GameUtil.GetAbilitiesVfxObject(World).AddGameObjectFromFile(HealthBonusHudVfxTemplate);
            }
        }
    }
}

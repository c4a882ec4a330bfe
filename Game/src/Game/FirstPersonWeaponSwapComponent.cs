/*
 * Supplies the first-person HUD with the two weapon swap icons and picks which one shows, reading
 * both from the enhancement passed to Setup.
 */
using System.Collections.Generic;
using Ixtarex.Aspects;
using Ixtarex.Util;

namespace Game
{
    [Ixtarex.Engine.KeepInHeadlessMode(false), Ixtarex.Engine.Component("Game Specific/Character/First Person/First Person Sweapon Swap", false)]
    public class FirstPersonWeaponSwapComponent : FirstPersonEquipmentComponent, IFastAccess
    {
        WeaponSwapEnhancementComponent weaponSwap;

        protected override List<string> HudIcons
        {
            get
            {
                List<string> icons = new List<string>();

                icons.Add(weaponSwap.HudIconOriginalWeapon);
                icons.Add(weaponSwap.HudIconSpecialWeapon);

                return icons;
            }
        }

        /// <summary>
        /// Index 0 is the original-weapon icon, so it shows while the special weapon is active, and
        /// the special icon shows otherwise.
        /// </summary>
        protected override int CurrentIconIndex => weaponSwap.SpecialWeaponActive ? 0 : 1;

        public override void Setup(CharacterEnhancement enhancement)
        {
            base.Setup(enhancement);

            weaponSwap = enhancement as WeaponSwapEnhancementComponent;
        }
    }
}

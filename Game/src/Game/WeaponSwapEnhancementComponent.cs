using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The weapon swap equipment: the HUD shows the icon of the weapon a swap would bring, the
	/// original one while the special weapon is in hand.
	/// </summary>
	[Component("Game Specific/Character/Enhancements/Weapon Swap")]
	public class WeaponSwapEnhancementComponent : EquipmentEnhancementComponent
	{
		public string HudIconOriginalWeapon { get; set; }
		public string HudIconSpecialWeapon { get; set; }
		public bool SpecialWeaponActive { get; set; }
	}
}

using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The weapon a character comes with: DefaultWeaponTemplate, made and equipped when the
	/// character is created (DefaultWeapon).
	/// </summary>
	[Component("Game Specific/Character/Character Weapon Inventory")]
	public class CharacterWeaponInventoryComponent : Component
	{
		public string DefaultWeaponTemplate { get; set; }

		public WeaponComponent DefaultWeapon { get; private set; }

		protected override void OnCreate()
		{
			base.OnCreate();
			var character = GetComponent<CharacterComponent>();
			if (character != null && !string.IsNullOrEmpty(DefaultWeaponTemplate))
				DefaultWeapon = character.AddWeapon(new WeaponConfig { WeaponTemplate = DefaultWeaponTemplate }, true, true);
		}
	}
}

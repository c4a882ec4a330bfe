using System;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Lets a character throw a weapon (a grenade): the first switch puts the weapon in hand and
	/// the next one takes it back to the character's weapon; once the weapon is activated, the
	/// character's wish to throw throws it.
	/// </summary>
	[Component("Game Specific/Weapon/Weapon Throw", false)]
	public class WeaponThrowComponent : Component
	{
		private bool activated;
		private bool weaponInHand;

		public event Action WeaponThrownEvent;
		public event Action SwitchBackToWeaponEndedEvent;

		/// <summary>
		/// Listens to the owner's activation and switch events of the weapon.
		/// </summary>
		public void Initialize(ref Action weaponActivatedEvent, ref Action switchWeaponEvent, WeaponComponent weapon)
		{
			weaponActivatedEvent += OnWeaponActivated;
			switchWeaponEvent += OnSwitchWeapon;
		}

		private void OnWeaponActivated()
		{
			activated = true;
			GetComponent<CharacterComponent>().IsCookingGrenade = true;
		}

		private void OnSwitchWeapon()
		{
			weaponInHand = !weaponInHand;
			if (!weaponInHand)
				SwitchBackToWeaponEndedEvent?.Invoke();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			var character = GetComponent<CharacterComponent>();
			if (activated && character.WantToThrowGrenade)
			{
				activated = false;
				character.WantToThrowGrenade = false;
				character.IsCookingGrenade = false;
				WeaponThrownEvent?.Invoke();
			}
		}
	}
}

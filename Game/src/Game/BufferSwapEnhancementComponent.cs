using System;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// The buffer swap equipment: using it puts the weapon of SpecialWeaponTemplate in the
	/// character's hands for Duration, then takes it away and gives back the weapon it had.
	/// </summary>
	[Component("Game Specific/Character/Enhancements/Buffer Swap")]
	public class BufferSwapEnhancementComponent : EquipmentEnhancementComponent
	{
		private Time swapTime;

		[FileName("All", "*.*")]
		public string SpecialWeaponTemplate { get; set; }

		public Time Duration { get; set; } = Time.FromSeconds(8);

		public WeaponComponent SpecialWeapon { get; private set; }

		public event Action SwapToOriginalWeaponEvent;

		public override bool IsInUse() => SpecialWeapon != null;

		public override void OnUpdate()
		{
			base.OnUpdate();
			if (SpecialWeapon == null)
			{
				if (IsOwner && Character.WantToUseEquipment && CanUseNow)
				{
					swapTime = World.TotalTime;
					SpecialWeapon = Character.AddWeapon(new WeaponConfig { WeaponTemplate = SpecialWeaponTemplate }, true);
				}
			}
			else if (World.TotalTime - swapTime >= Duration)
				SwapToOriginalWeapon();
		}

		public override void OnStop()
		{
			base.OnStop();
			if (SpecialWeapon != null)
				SwapToOriginalWeapon();
		}

		private void SwapToOriginalWeapon()
		{
			var specialWeapon = SpecialWeapon;
			SpecialWeapon = null;
			SwapToOriginalWeaponEvent?.Invoke();
			if (Character.CurrentWeapon == specialWeapon)
				Character.RemoveCurrentWeapon(true);
			else
				Character.RemoveWeapon(specialWeapon);
		}
	}
}

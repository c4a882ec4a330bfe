using System;

namespace Game
{
	/// <summary>
	/// An enhancement with a special weapon that the character takes in hand instead of its own.
	/// </summary>
	public abstract class SpecialWeaponEnhancement : CharacterEnhancement
	{
		public class ActiveWeaponChangedEventArgs : EventArgs
		{
			public ActiveWeaponChangedEventArgs(bool specialWeaponActive)
			{
				SpecialWeaponActive = specialWeaponActive;
			}

			public bool SpecialWeaponActive { get; private set; }
		}

		private bool specialWeaponActive;

		public event EventHandler<ActiveWeaponChangedEventArgs> ActiveWeaponChangedEvent;

		/// <summary>
		/// Whether the special weapon is in hand.
		/// </summary>
		public bool SpecialWeaponActive
		{
			get { return specialWeaponActive; }
			set
			{
				if (value == specialWeaponActive)
					return;
				specialWeaponActive = value;
				ActiveWeaponChangedEvent?.Invoke(this, new ActiveWeaponChangedEventArgs(value));
			}
		}
	}
}

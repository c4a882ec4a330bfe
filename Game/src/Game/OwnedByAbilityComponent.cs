using System;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Marks an object (a healing station, one of its effects) as made by a character's ability,
	/// and tells when that ability changes.
	/// </summary>
	[Component("Game Specific/Character/Enhancements/Owned By Ability")]
	public class OwnedByAbilityComponent : Component
	{
		public class AbilityChangedEventArgs : EventArgs
		{
			public readonly CharacterEnhancement OldAbility;
			public readonly CharacterEnhancement NewAbility;

			public AbilityChangedEventArgs(CharacterEnhancement oldAbility, CharacterEnhancement newAbility)
			{
				OldAbility = oldAbility;
				NewAbility = newAbility;
			}
		}

		private CharacterEnhancement ability;

		public event EventHandler<AbilityChangedEventArgs> AbilityChangedEvent;

		public CharacterEnhancement Ability
		{
			get { return ability; }
			set
			{
				var oldAbility = ability;
				if (NotifySet(ref ability, value))
					AbilityChangedEvent?.Invoke(this, new AbilityChangedEventArgs(oldAbility, value));
			}
		}
	}
}

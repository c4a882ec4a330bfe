using System;

namespace Game
{
	/// <summary>
	/// Carries the status effect that ended.
	/// </summary>
	public class CharacterStatusEffectEndedEvent : EventArgs
	{
		public readonly CharacterStatusEffectComponent StatusEffect;

		public CharacterStatusEffectEndedEvent(CharacterStatusEffectComponent statusEffect)
		{
			StatusEffect = statusEffect;
		}
	}
}

using System;

namespace Game
{
	/// <summary>
	/// Carries the enhancement an effect followed before and the one it follows now.
	/// </summary>
	public class EnhancementSetEventArgs : EventArgs
	{
		public readonly CharacterEnhancement OldEnhancement;
		public readonly CharacterEnhancement NewEnhancement;

		public EnhancementSetEventArgs(CharacterEnhancement oldEnhancement, CharacterEnhancement newEnhancement)
		{
			OldEnhancement = oldEnhancement;
			NewEnhancement = newEnhancement;
		}
	}
}

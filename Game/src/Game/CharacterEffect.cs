using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// An effect object shown on a character (a status effect's skin…): it is given the character
	/// it shows on, and plays through its VFX animator.
	/// </summary>
	public abstract class CharacterEffect : Component
	{
		public abstract void SetCharacter(CharacterComponent character);

		/// <summary>
		/// The animator on the effect's object or under it; null when it has none.
		/// </summary>
		public VfxAnimatorComponent GetVfxAnimator()
		{
			return GameObject.AllComponents.OfType<VfxAnimatorComponent>().FirstOrDefault();
		}
	}
}

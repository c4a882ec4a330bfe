using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// An ability or equipment of a character, carried on the character's object or under it.
	/// </summary>
	public abstract class CharacterEnhancement : Component
	{
		private CharacterComponent character;

		public CharacterComponent Character => character ?? (character = GameObject.ParentsAndSelf.Select(x => x.GetComponent<CharacterComponent>()).FirstOrDefault(x => x != null));
	}
}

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

		/// <summary>
		/// Whether the ability's evolution (its upgraded form) is on; its effects change with it.
		/// </summary>
		public bool EvolutionActivated { get; set; }

		/// <summary>
		/// Whether the character is using the enhancement now.
		/// </summary>
		public virtual bool IsInUse()
		{
			return false;
		}

		/// <summary>
		/// What a request to use an ability carries from the player to the server.
		/// </summary>
		public class AbilityRequestData
		{
		}
	}
}

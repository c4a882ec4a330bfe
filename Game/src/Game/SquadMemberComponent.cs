using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	/// <summary>
	/// Puts a player, a character or a gadget in a squad (a team); members of one squad are
	/// friends.
	/// </summary>
	[Component("Game Specific/Character/Squad Member")]
	public class SquadMemberComponent : Component
	{
		[SyncReliable]
		public string SquadName { get; set; }

		/// <summary>
		/// The objects of the other members of this squad.
		/// </summary>
		public IEnumerable<GameObject> Members => World.EnumerateActiveComponents<SquadMemberComponent>().Where(x => x != this && SameSquad(x)).Select(x => x.GameObject).ToList();

		/// <summary>
		/// The squad (commander) object of the same name, if any.
		/// </summary>
		public SquadComponent CommanderSquad => World.EnumerateActiveComponents<SquadComponent>().FirstOrDefault(x => x.SquadName == SquadName);

		/// <summary>
		/// Members without a squad name are nobody's friends.
		/// </summary>
		public bool SameSquad(SquadMemberComponent other)
		{
			return other != null && !string.IsNullOrEmpty(SquadName) && SquadName == other.SquadName;
		}

		public static bool SameSquad(CharacterComponent a, CharacterComponent b)
		{
			return a != null && b != null && a.SquadMember != null && a.SquadMember.SameSquad(b.SquadMember);
		}
	}
}

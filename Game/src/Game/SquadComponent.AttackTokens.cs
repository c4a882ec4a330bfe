using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;

namespace Game
{
	public partial class SquadComponent
	{
		/// <summary>
		/// A member's request to attack, and the target it attacks.
		/// </summary>
		public class AttackTokenContext
		{
			public CharacterComponent requester;
			public CharacterComponent targetObs;

			public AttackTokenContext(CharacterComponent requester, CharacterComponent targetObs)
			{
				this.requester = requester;
				this.targetObs = targetObs;
			}
		}

		private readonly Dictionary<CharacterComponent, AttackTokenContext> attackTokenHolders = new Dictionary<CharacterComponent, AttackTokenContext>();

		/// <summary>
		/// How many members may attack at once.
		/// </summary>
		public int AttackTokenCount { get; set; } = 2;

		/// <summary>
		/// The squad's own blackboard, which its members share.
		/// </summary>
		public BlackBoardComponent BB => GetComponent<BlackBoardComponent>();

		/// <summary>
		/// Gives the requester a token while one is free; a member that holds one keeps it; a dead
		/// member gets none, and hands back the one it held.
		/// </summary>
		public bool RequestAttackToken(AttackTokenContext context)
		{
			foreach (var dead in attackTokenHolders.Keys.Where(x => x.IsDead).ToList())
				attackTokenHolders.Remove(dead);
			if (context.requester.IsDead || !attackTokenHolders.ContainsKey(context.requester) && attackTokenHolders.Count >= AttackTokenCount)
				return false;
			attackTokenHolders[context.requester] = context;
			return true;
		}

		public void ReleaseAttackToken(CharacterComponent character)
		{
			attackTokenHolders.Remove(character);
		}
	}
}

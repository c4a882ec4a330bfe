/*
 * Maps squad names to the two teams. A squad counts as a team only when its name parses,
 * case-sensitively, as a Team name. Anything else is TeamUnassigned, including a missing player,
 * squad member or name.
 */
using System;
using System.Collections.Generic;

namespace Game.TeamGame
{
	public enum Team
	{
		TeamUnassigned,
		TeamA,
		TeamB
	}

	/// <summary>
	/// A team is the squad named after it ("TeamA", "TeamB").
	/// </summary>
	public static class TeamHelper
	{
		public static readonly IEnumerable<string> TeamNames = new[] { Team.TeamA.ToString(), Team.TeamB.ToString() };

		public static Team GetPlayerTeam(PlayerComponent player)
		{
			return GetTeam(player?.SquadMember?.SquadName);
		}

		public static Team GetCharacterTeam(this CharacterComponent character)
		{
			return GetTeam(character?.SquadMember?.SquadName);
		}

		public static Team GetEnemyTeam(this Team team)
		{
			// Unassigned has no enemy and maps to itself.
			return team == Team.TeamA ? Team.TeamB : team == Team.TeamB ? Team.TeamA : Team.TeamUnassigned;
		}

		private static Team GetTeam(string squadName)
		{
			Team team;
			return squadName != null && Enum.TryParse(squadName, out team) ? team : Team.TeamUnassigned;
		}
	}
}

/*
 * Collects per-player results of a match. FindResult matches by FedId and skips entries that have
 * no player profile. It returns null for a null profile or when nothing matches. Team deathmatch
 * adds two team scores.
 */
using System.Collections.Generic;

namespace Game {
	
	public class BaseMatchResult
	{
		public List <PlayerMatchResult> PlayerMatchResults = new List<PlayerMatchResult>();
		
		public PlayerMatchResult FindResult(PlayerProfileComponent profile)
		{
			if (profile != null)
			{
				foreach (PlayerMatchResult result in PlayerMatchResults)
				{
					var rp = result.Player?.Profile;
					if (rp != null && rp.FedId == profile.FedId)
						return result;
				}
			}
			return null;
		}
	}

	class TeamDeathMatchResult : BaseMatchResult
	{
		public float teamAScore = 0;
		public float teamBScore = 0;
	}

}

/*
 * Creates a Leaderboard bound to this session for a name and sort order, descending by default.
 */
namespace Ixtarex.OnlinePlatform
{
	public class LeaderboardService : Service
	{
		public Leaderboard GetLeaderboard(string name, Leaderboard.LeaderboardSort sort = Leaderboard.LeaderboardSort.Descending)
		{
			return new Leaderboard(Session, name, sort);
		}
	}
}

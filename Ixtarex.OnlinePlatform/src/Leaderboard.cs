namespace Ixtarex.OnlinePlatform
{
    /// <summary>
    /// A named leaderboard of the session's game, read in the given order.
    /// </summary>
    public class Leaderboard
    {
        public enum LeaderboardSort
        {
            Ascending,
            Descending,
        }

        public Leaderboard(Session session, string name, LeaderboardSort sort)
        {
            Session = session;
            Name = name;
            Sort = sort;
        }

        public Session Session { get; private set; }
        public string Name { get; private set; }
        public LeaderboardSort Sort { get; private set; }
    }
}

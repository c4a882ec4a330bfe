namespace Game
{
    /// <summary>
    /// A player's progress on one achievement (an assignment task, a contract milestone).
    /// </summary>
    public class AchievementData
    {
        public string Id { get; set; }
        public int Progression { get; set; }
        public bool Claimed { get; set; }
    }
}

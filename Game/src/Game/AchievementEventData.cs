using System;

namespace Game
{
    /// <summary>
    /// Tells of an achievement of a player that has just reached its goal.
    /// </summary>
    public class AchievementEventData : EventArgs
    {
        public PlayerProfileComponent Profile { get; set; }
    }
}

using Ixtarex.Engine;
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// object bank tracking all data related to the player participation to an event. 
    ///     - this is the data stored in the player EventPeriods
    /// </summary>
    public class TLContractData
    {
        // life-cycle data
        public int LeagueId { get; set; } = 1;
        /// <summary>
        /// Tracker and Id accessors below fall back to MainTracker.Null or null while this is
        /// unset.
        /// </summary>
        public TimeLimitedContractEvent TLE { get; set; } = null;

        // reward-related data
        public CompletionSpecs.MainTracker MainTracker => TLE != null ? TLE.PrimaryTracker : CompletionSpecs.MainTracker.Null;
        public string AltTracker => TLE != null ? TLE.SecondaryTracker : null;
        public string Id => TLE != null ? TLE.Id : null;
        public List<RewardItem> OldRewards { get; set; } = new List<RewardItem>();

        // main milestones data
        public List<AchievementData> Milestones { get; set; } = new List<AchievementData>();
        /// <summary>
        /// Set once the player's participation in this event has ended.
        /// </summary>
        public bool IsFinished { get; set; } = false;
    }
}

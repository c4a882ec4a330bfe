/*
 * Adds milestone and leaderboard reward lookups to a time-limited event. Initialize reads the
 * tracked value type and the headers, then builds the milestones and sorts them by ascending
 * points, which GetMilestone and GetNextMilestone rely on. Leaderboard lookups walk
 * LeaderboardRewards as rank intervals or as percentiles.
 */
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;
using Ixtarex.Util;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Game
{
    public abstract class RewardableEvent : TimeLimitedEvent
    {
        public enum TrackedValue
        {
            GameplayPoints,
            MatchPoints,
            SurvivalTime,
            Waves,
            Headshots,
            Damage
        }
        public class Milestone
        {
            public int PointsRequired { get; set; }
            public List<Reward> Rewards { get; set; }
            public String Icon { get; set; }

            public Milestone() { }

            /// <summary>
            /// Null data keeps the defaults, PointsRequired 0 and null Rewards. A milestone entry
            /// that is not a JSON object therefore becomes a zero-point milestone and sorts first.
            /// </summary>
            public Milestone(JObject data)
            {
                if (data != null)
                {
                    PointsRequired = data.Value<int>("points");
                    Icon = data.Value<string>("icon");
                    Rewards = ParseRewardList(data, "rewards"); 
                }
            }
        }
        public RewardableEvent.TrackedValue PointsType{ get; set; }
        public List<Milestone> Milestones { get; set; }
        /// <summary>
        /// Needs Milestones to be set, normally by Initialize, before it is read.
        /// </summary>
        public bool HasMilestones { get { return this.Milestones.Count > 0; } }
        public String MilestonesHeader { get; set; }
        public bool HasLeaderboard { get { return this.LeaderboardType != LeaderboardCompetitionTypes.None; } }
        public String LeaderboardHeader { get; set; }
        /// <summary>
        /// A missing or unparsable value falls back to GameplayPoints.
        /// </summary>
        private RewardableEvent.TrackedValue GetTrackedValue(string tracked)
        {
            TrackedValue trackedEnum;
            if (Enum.TryParse<TrackedValue>(tracked, out trackedEnum))
                return trackedEnum;
            return RewardableEvent.TrackedValue.GameplayPoints;
        }

        public override bool Initialize(Ixtarex.OnlinePlatform.SocialEvent e, int priority, JObject template)
        {
            bool initialized = base.Initialize(e, priority, template);
           
            this.PointsType = GetTrackedValue(template.Value<string>("milestones_type"));
            this.LeaderboardHeader = template.Value<string>("ranks_header");

            JObject milestonesBlock = template.Value<JObject>("milestones") ?? new JObject();

            this.Milestones = ((milestonesBlock.Value<JArray>("milestones") ?? new JArray()).Select((JToken milestone) => { return new RewardableEvent.Milestone(milestone as JObject); })).ToList<RewardableEvent.Milestone>();
           
            // OrderBy is stable, so milestones with equal thresholds keep their template order.
            this.Milestones = this.Milestones.OrderBy<RewardableEvent.Milestone, int>(x => x.PointsRequired).ToList<RewardableEvent.Milestone>();
            
            this.MilestonesHeader = milestonesBlock.Value<string>("milestones_header");
            
            return initialized;
        }

        /// <summary>
        /// With thresholds 100, 250 and 500, 300 points returns the 250 milestone and 50 points
        /// returns null.
        /// </summary>
        public RewardableEvent.Milestone GetMilestone(int points)
        {
            return this.Milestones.LastOrDefault<Milestone>(x => points >= x.PointsRequired);
        }

        /// <summary>
        /// With thresholds 100, 250 and 500, 300 points returns 500, 600 points returns null
        /// because all milestones are reached, and 50 points returns 100. An empty list returns
        /// null.
        /// </summary>
        public RewardableEvent.Milestone GetNextMilestone(int points)
        {
            int index = this.Milestones.FindLastIndex((Predicate<RewardableEvent.Milestone>)(x => points >= x.PointsRequired));
            if (index >= 0 && index != this.Milestones.Count - 1)
                return this.Milestones[index + 1];
            if (index >= 0)
                return (RewardableEvent.Milestone)null;
            return this.Milestones.FirstOrDefault<RewardableEvent.Milestone>();
        }

        /// <summary>
        /// Every entry must be RankedRewards, since Cast throws otherwise. The match is the last
        /// entry whose inclusive interval contains the position, so with overlapping intervals the
        /// later entry wins.
        /// </summary>
        public SocialEvent.RankedRewards GetLeaderboardRankTier(int position)
        {
            return this.LeaderboardRewards.Cast<SocialEvent.RankedRewards>().LastOrDefault<SocialEvent.RankedRewards>(x =>
            {
                if (position >= x.RankInterval[0])
                    return position <= x.RankInterval[1];
                return false;
            });
        }

        public SocialEvent.PercentileRewards GetLeaderboardPercentileTier(int position, int total)
        {
            // Position 5 of 200 gives 2.5, and the first tier with Percentile at least 2.5 is
            // chosen, so tiers are expected in ascending order. A total of 0 gives infinity or
            // NaN, and no tier matches.
            float percentile = (float)position / total * 100f;
            return this.LeaderboardRewards.Cast<SocialEvent.PercentileRewards>().FirstOrDefault<SocialEvent.PercentileRewards>(x => percentile <= x.Percentile);
        }
    }
}

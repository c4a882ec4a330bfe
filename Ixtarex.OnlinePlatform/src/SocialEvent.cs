using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Util;
using Newtonsoft.Json.Linq;

namespace Ixtarex.OnlinePlatform
{
    /// <summary>
    /// How an event's leaderboard pays out: not at all, by rank intervals, or by percentiles.
    /// </summary>
    public enum LeaderboardCompetitionTypes
    {
        None,
        Ranked,
        Percentile
    }

    /// <summary>
    /// A live event of the social service, parsed from its JSON: its id and revision, when it runs,
    /// and the reward tiers of its leaderboard (RankedRewards or PercentileRewards, by its type).
    /// </summary>
    public class SocialEvent
    {
        /// <summary>
        /// The tier of the players ranked within RankInterval, both bounds included.
        /// </summary>
        public class RankedRewards
        {
            public int[] RankInterval { get; set; }
        }

        /// <summary>
        /// The tier of the players within the top Percentile percent.
        /// </summary>
        public class PercentileRewards
        {
            public float Percentile { get; set; }
        }

        public string Id { get; private set; }
        public int Revision { get; private set; }
        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }
        public LeaderboardCompetitionTypes LeaderboardType { get; private set; }
        public List<object> LeaderboardRewards { get; private set; }

        public SocialEvent(JToken token)
        {
            var json = token as JObject ?? new JObject();
            Id = json.SafeGetString("id", null);
            Revision = json.SafeGetInt("revision", 0);
            StartDate = json.SafeGet("start_date", DateTime.MinValue);
            EndDate = json.SafeGet("end_date", DateTime.MaxValue);
            var leaderboard = json["leaderboard"] as JObject;
            LeaderboardCompetitionTypes type;
            LeaderboardType = Enum.TryParse(leaderboard.SafeGetString("type", null), true, out type) ? type : LeaderboardCompetitionTypes.None;
            var tiers = (leaderboard?["rewards"] as JArray ?? new JArray()).OfType<JObject>();
            switch (LeaderboardType)
            {
                case LeaderboardCompetitionTypes.Ranked:
                    LeaderboardRewards = tiers.Select(x => (object)new RankedRewards { RankInterval = x.SafeGet("rank", new int[] { 0, -1 }) }).ToList();
                    break;
                case LeaderboardCompetitionTypes.Percentile:
                    LeaderboardRewards = tiers.Select(x => (object)new PercentileRewards { Percentile = x.SafeGet("percentile", 0f) }).ToList();
                    break;
                default:
                    LeaderboardRewards = new List<object>();
                    break;
            }
        }
    }
}

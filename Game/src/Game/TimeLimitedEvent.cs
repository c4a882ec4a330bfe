using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;
using Newtonsoft.Json.Linq;

namespace Game
{
    /// <summary>
    /// A live event of the game: the social event that says when it runs and how its leaderboard
    /// pays, and the template that says what it is. Each kind of event reads its own template
    /// fields in Initialize.
    /// </summary>
    public abstract class TimeLimitedEvent
    {
        public string Id { get; set; }
        public int Revision { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public LeaderboardCompetitionTypes LeaderboardType { get; set; }
        public IEnumerable LeaderboardRewards { get; set; }

        /// <summary>
        /// Reads the event from its social event and template; false when the social event has no
        /// id.
        /// </summary>
        public virtual bool Initialize(SocialEvent e, int priority, JObject template)
        {
            Id = e.Id;
            Revision = e.Revision;
            StartDate = e.StartDate;
            EndDate = e.EndDate;
            LeaderboardType = e.LeaderboardType;
            LeaderboardRewards = e.LeaderboardRewards;
            Title = template.Value<string>("title");
            Description = template.Value<string>("desc");
            return !string.IsNullOrEmpty(Id);
        }

        /// <summary>
        /// True from the start date until the end date, on the server's clock.
        /// </summary>
        public bool IsInProgress(World world)
        {
            var now = world.GetProfileComponent()?.GetServerTime() ?? DateTime.UtcNow;
            return StartDate <= now && now < EndDate;
        }

        /// <summary>
        /// The rewards listed under key, each { "item": id, "quantity": n }; empty when data is null
        /// or has no such list.
        /// </summary>
        public static List<Reward> ParseRewardList(JObject data, string key)
        {
            return (data?[key] as JArray ?? new JArray()).OfType<JObject>()
                .Select(x => new Reward { Item = x.Value<string>("item"), Quantity = x.Value<int>("quantity") })
                .ToList();
        }
    }
}

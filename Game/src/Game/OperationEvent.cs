/*
 * Describes an operation event that is filled from a JSON template. Initialize runs the base
 * parsing and then reads the banners, costs, weapons, game mode, match type and round tiers.
 * Unknown mode or type strings become None. Round tiers are kept in template order because
 * GetReachedRoundTier adds up their counts in sequence.
 */
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class OperationEvent : RewardableEvent
    {
        public class RoundTier
        {
            public String Title { get; set; }
            public int NumberOfRounds { get; set; }
            public int RequiredPlayerLevel { get; set; }
            public String RewardTable { get; set; }
            public List<Reward> Rewards { get; set; }
            public List<Reward> Showcased { get; set; }
        }

        public String ShortTitle { get; set; }
        public String ShortDescription { get; set; }
        public DownloadableAsset MenuBanner { get; set; }
        public GameMode GameMode { get; set; }
        public List<Reward> ShowcasedPrizes { get; set; }
        public List<String> AuthorizedWeapons { get; set; }
        public String BannerOperation { get; set; }
        public String LobbyBackground { get; set; }
        public int FatigueCost { get; set; }
        public String LevelPath { get; set; }
        public MatchType MatchType { get; set; }
        public List<OperationEvent.RoundTier> Rounds { get; set; }

        public OperationEvent()
        {

        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here, and a null, empty or unmatched string yields None.
        /// A numeric string parses to that number even when no member has that value.
        /// </summary>
        private GameMode GetGameMode(string mode)
        {
            GameMode gameModeParsed;
            if (Enum.TryParse<GameMode>(mode, out gameModeParsed))
                return gameModeParsed;
            return GameMode.None;
        }

        private MatchType GetMatchType(string type)
        {
            MatchType enumType;
            // The empty check gives the same result that a failed parse would give.
            if (string.IsNullOrEmpty(type))
                return MatchType.None;
            if (Enum.TryParse<MatchType>(type, out enumType))
                return enumType;
            return MatchType.None;
        }

        public override bool Initialize(Ixtarex.OnlinePlatform.SocialEvent e, int priority, JObject template)
        {
            bool initialized = base.Initialize(e, priority, template);
            this.ShortTitle = template.Value<string>("short_title");
            this.LevelPath = template.Value<string>("scene_to_load");
            this.ShortDescription = template.Value<string>("short_desc");
            this.BannerOperation = template.Value<string>("banner_operation");
            this.LobbyBackground = template.Value<string>("banner_lobby");
            this.MenuBanner = (DownloadableAsset)template.Value<string>("banner_menu");
            // A missing key reads as the default value, so a template without fatigue_cost gives a
            // cost of 0.
            this.FatigueCost = template.Value<int>("fatigue_cost");
            this.ShowcasedPrizes = TimeLimitedEvent.ParseRewardList(template, "top_prizes");
            // A missing array gives an empty list rather than null, and the same holds for rounds
            // below.
            this.AuthorizedWeapons = (template.Value<JArray>("weapons_types") ?? new JArray()).Select<JToken, string>(x => x.Value<string>()).ToList<string>();
            this.GameMode = this.GetGameMode(template.Value<string>("game_mode"));
            this.MatchType = this.GetMatchType(template.Value<string>("match_type"));
            this.Rounds = ((template.Value<JArray>("rounds") ?? new JArray()).Select((JToken x) =>
            {
                OperationEvent.RoundTier roundTier = new OperationEvent.RoundTier();
                roundTier.Title = x.Value<string>("title");
                roundTier.NumberOfRounds = x.Value<int>("count");
                roundTier.RequiredPlayerLevel = x.Value<int>("level");
                roundTier.RewardTable = x.Value<string>("drop_table");
                // A round entry that is not a JSON object is passed on as null.
                roundTier.Rewards = TimeLimitedEvent.ParseRewardList(x as JObject, "rewards");
                roundTier.Showcased = TimeLimitedEvent.ParseRewardList(x as JObject, "showcased_rewards");
                return roundTier;
            }).ToList<OperationEvent.RoundTier>());
            return initialized;
        }

        /// <summary>
        /// Counts accumulate across tiers. With counts 3, 5 and 2, reaching 4 rounds gives the
        /// second tier (running total 8), 0 or fewer gives the first tier, and 11 exceeds the total
        /// of 10 and returns null.
        /// </summary>
        public RoundTier GetReachedRoundTier(int roundsReached)
        {
            int totalNumberOfRounds = 0;
            foreach (var round in Rounds)
            {
                totalNumberOfRounds += round.NumberOfRounds;
                if (roundsReached <= totalNumberOfRounds)
                {
                    return round;
                }
            }
            return null;
        }
    }
}

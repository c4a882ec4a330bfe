/*
 * A time-limited contract event configured from a JSON template. Initialize runs the base setup,
 * then reads the tracker names, the banner and menu assets, the progression text keys, and a
 * milestones array of arrays, with one inner array per league in order. Each milestone gets its
 * position as Id and rewards tagged with its milestone value as the tracking step.
 * GetMilestonesForLeague maps a 1-based league id onto that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;

namespace Game
{
    public class TimeLimitedContractEvent : TimeLimitedEvent
    {
        public CompletionSpecs.MainTracker PrimaryTracker { get; set; }
        public string SecondaryTracker { get; set; }

        public DownloadableAsset ImgBanner { get; set; }
        public DownloadableAsset ImgMenu { get; set; }

        public string ProgressionLocId { get; set; }
        public string ProgressionLocIdPlural { get; set; }
        public List<List<Milestone>> MilestonesPerLeague { get; set; } = new List<List<Milestone >>();

        public class Milestone
        {
            public string Id { get; set; }
            public int Value { get; set; }
            public List<RewardItem> Rewards { get; set; }
        }

        public override bool Initialize(SocialEvent osirisEvent, int priority, JObject template)
        {
            // The base result is returned as is, and the parsing below runs whatever it reports.
            var ret = base.Initialize(osirisEvent, priority, template);

            // Parsed ignoring case; Enum.Parse throws when primary_tracker is missing or names no
            // MainTracker member.
            PrimaryTracker = (CompletionSpecs.MainTracker)Enum.Parse(typeof(CompletionSpecs.MainTracker), template.Value<string>("primary_tracker"), true);
            SecondaryTracker = template.Value<string>("secondary_tracker");

            ImgBanner = (DownloadableAsset)template.Value<string>("banner_img");
            ImgMenu = (DownloadableAsset)template.Value<string>("menu_img");

            ProgressionLocId = template.Value<string>("progression_title");
            ProgressionLocIdPlural = template.Value<string>("progression_title_plural");

            // A missing milestones key yields no leagues; each element must itself be a JArray, or
            // the foreach cast throws.
            var milestonesList = template.Value<JArray>("milestones") ?? new JArray();
            foreach (JArray milestonesInList in milestonesList)
            {
                List<Milestone> milestones = new List<Milestone>();
                // Ids restart at 0 in each league, so they are only unique within one league's
                // list.
                var i = 0;
                foreach (JObject jelem in milestonesInList)
                {
                    var milestoneStep = jelem.Value<int>("milestone_value");

                    milestones.Add(new Milestone
                    {
                        Id = i.ToString(),
                        Value = milestoneStep,
                        Rewards = ParseRewardList(jelem, "rewards")
                        .Select(x => RewardHelper.CreateRewardItem(x.Item, x.Quantity, new RewardItem.TrackingSource()
                        {
                            Step = milestoneStep,
                            From = GameTrackingComponent.IncomeSource.WEEKLY_CONTRACT,
                            Data = GameTrackingComponent.GetTleInfo(this)
                        })).ToList()
                    });
                    ++i;
                }
                // Lists are appended in template order, so league N's milestones sit at position
                // N-1.
                MilestonesPerLeague.Add(milestones);
            }
            return ret;
        }

        public List<Milestone> GetMilestonesForLeague(int leagueId)
        {
            // League ids are 1-based: with two league lists, ids 1 and 2 map to positions 0 and 1,
            // while 0, negative ids or 3 return a new empty list.
            if (leagueId <= 0 || leagueId > MilestonesPerLeague.Count)
                return new List<Milestone>();
            return MilestonesPerLeague[leagueId - 1];
        }
    }
}

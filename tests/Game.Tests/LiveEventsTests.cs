/*
 * Tests that drive the started world through typed call lines and check what it prints, what it
 * logs and what it stores. The constructor starts the program on its menu and keeps the player's
 * profile component. Each test then runs lines such as "call StartPVE" or "tick" through Call. It
 * reads back the printed result, the last UI event's JSON from LastEvent, the persistent gameplay
 * component, or the profile's contract state. Contract tests end a contract by setting its end
 * date in the past and ticking, and they run the session count again by raising the profile-loaded
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Host;
using Ixtarex.Engine;
using Ixtarex.Util;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The live events of data/LiveEvents.json on the start's menu: operations started into a
    /// match, the weekly contract, and the event templates, through typed call lines.
    /// </summary>
    public class LiveEventsTests : StartedWorldTest
    {
        private readonly PlayerProfileComponent profile;

        public LiveEventsTests()
        {
            Start();
            profile = world.GetProfileComponent();
        }

        /// <summary>The arguments of the last UI event of that name.</summary>
        private JToken LastEvent(string name)
        {
            // Parses the text after the last log line that starts with "ui: name " as JSON; for
            // example, "ui: c4 {\"path\":\"x\"}" gives an object whose path is "x". The trailing
            // space keeps "c1" from matching "c10", and Last throws if no such line exists.
            return JToken.Parse(log.Last(x => x.StartsWith("ui: " + name + " ")).Substring(("ui: " + name + " ").Length));
        }

        /// <summary>
        /// Looked up again on each access, so it reads the component of whatever scene is current
        /// after a level load.
        /// </summary>
        private PersistentGamePlayComponent Persistent => world.SceneComponents.GetComponent<PersistentGamePlayComponent>();

        [Fact]
        public void StartPVEWritesTheGameplayChoiceAndLoadsTheOperationsMatch()
        {
            Assert.False(profile.GetOperation("op_depot_pve").IsProcessed);

            // The operation id and difficulty 2 are what the asserts below expect in the
            // persistent component.
            Call("call StartPVE op_depot_pve 2");

            Assert.Equal(new object[] { GameMode.PVE, MatchType.Survivor, "op_depot_pve", 2 },
                new object[] { Persistent.GameMode, Persistent.MatchType, Persistent.OperationId, Persistent.DifficultyId });
            Assert.Equal(MatchModes.SurvivalLevel, world.CurrentLevelPath);
        }

        [Fact]
        public void StartMatchLoadsTheNamedMapAndIgnoresAnUnknownOperation()
        {
            // An unknown operation still raises DISPLAY_LOADING with empty arguments, but the
            // level stays the menu and no operation id is stored.
            Call("call StartMatch nope");
            Assert.Equal("{}", LastEvent("DISPLAY_LOADING").ToString(Newtonsoft.Json.Formatting.None));
            Assert.Equal(Levels.Menu, world.CurrentLevelPath);
            Assert.Null(Persistent.OperationId);

            Call("call StartMatch op_depot_pvp Depot_2");
            Assert.Equal((int)GameMode.PVP, (int)LastEvent("DISPLAY_LOADING")["gameMode"]);
            Assert.Equal(Match.Level, world.CurrentLevelPath);
        }

        [Fact]
        public void TheWeeklyContractIsShownClaimedOnceAndItsBannerDownloaded()
        {
            // Call returns the printed text, and removing the "result: " prefix leaves the
            // contract's JSON.
            var contract = JObject.Parse(Call("call ToggleTLContracts cb true").Substring("result: ".Length));
            Assert.Equal("tlc_week_1", (string)contract["id"]);
            // The session of today counts one day: the first milestone is reached, not the second.
            Assert.Equal(new[] { true, false }, contract["milestones"].Select(x => (bool)x["claimable"]));
            Assert.Equal("1 day", (string)contract["progression"]["text"]);

            // c1 claims milestone 0, and c2 claims the same milestone again, which fails. c3
            // claims the unreached milestone 1, which also fails. Each first argument names the UI
            // event that carries the answer.
            Call("call ClaimTLCMilestone c1 0");
            Call("call ClaimTLCMilestone c2 0");
            Call("call ClaimTLCMilestone c3 1");
            Call("call DownloadTLCAsset c4");

            Assert.Equal((int)RequestResultEnum.NO_ERROR, (int)LastEvent("c1")["result"]);
            Assert.Equal(2, profile.GetCard("1").Xp);
            Assert.Equal((int)RequestResultEnum.ERROR, (int)LastEvent("c2")["result"]);
            Assert.Equal((int)RequestResultEnum.ERROR, (int)LastEvent("c3")["result"]);
            Assert.Equal("Downloads/tlc_week_1_banner.png", (string)LastEvent("c4")["path"]);
        }

        [Fact]
        public void AFinishedContractLeavesItsUnclaimedRewardsAndTheNextOneCanBeCompleted()
        {
            // An end date one second in the past lets the next tick close week 1 and move the
            // profile to tlc_week_2.
            profile.TLContractData.TLE.EndDate = DateTime.UtcNow.AddSeconds(-1);
            Call("tick");

            Assert.Equal("tlc_week_2", profile.TLContractData.Id);
            // The second read returns an empty list, so reading the old rewards clears them.
            Call("call GetTLCOldRewards old1");
            Call("call GetTLCOldRewards old2");
            Assert.Equal("Card_1_1", (string)LastEvent("old1")["rewards"].Single()["id"]);
            Assert.Empty(LastEvent("old2")["rewards"]);
            Assert.Equal(2, profile.GetCard("1").Xp);

            // The next session counts today for the new contract once, which reaches its only
            // milestone.
            Assert.False(profile.TLContractData.IsFinished);
            profile.GameObject.RaiseEvent(ProfileComponent.ProfileLoaded, new ProfileComponent.ProfileEventArgs { Profile = profile });
            Assert.Equal(1, profile.GetTLContractMilestone("0").Progression);
            Assert.True(profile.TLContractData.IsFinished);
        }

        [Fact]
        public void TwoContractsEndingInTurnKeepTheUnclaimedRewardsOfBoth()
        {
            profile.TLContractData.TLE.EndDate = DateTime.UtcNow.AddSeconds(-1);
            Call("tick");
            // This session counts a day on week 2 and reaches its milestone without claiming it,
            // so its reward joins week 1's reward once week 2 also ends.
            profile.GameObject.RaiseEvent(ProfileComponent.ProfileLoaded, new ProfileComponent.ProfileEventArgs { Profile = profile });
            profile.TLContractData.TLE.EndDate = DateTime.UtcNow.AddSeconds(-1);
            Call("tick");

            Call("call GetTLCOldRewards old");
            // Sorting the ids makes the check independent of the order in which the two contracts'
            // rewards are kept.
            Assert.Equal(new[] { "Card_1_1", "CardSpecific_3" }, LastEvent("old")["rewards"].Select(x => (string)x["id"]).OrderBy(x => x));
        }

        [Fact]
        public void EventTemplatesAnswerTheirLookups()
        {
            // The events component is found in the CRM under the player's FedId in string form.
            var events = world.CRM.GetUserComponent<GameTimeLimitedEventsComponent>(profile.FedId.ToString());

            var operation = events.GetInProgressEvents<OperationEvent>().First();
            // At 300 points, the reached milestone needs 100 points and the next one needs 500.
            // Round 9 has no round tier, so null is returned rather than the last tier.
            Assert.Equal(100, operation.GetMilestone(300).PointsRequired);
            Assert.Equal(500, operation.GetNextMilestone(300).PointsRequired);
            Assert.Equal(new[] { 2, 10 }, operation.GetLeaderboardRankTier(5).RankInterval);
            Assert.Equal("op.depot.round2", operation.GetReachedRoundTier(6).Title);
            Assert.Null(operation.GetReachedRoundTier(9));

            var objective = events.GetInProgressEvents<ObjectiveEvent>().Single();
            Assert.Equal(RewardableEvent.TrackedValue.Headshots, objective.PointsType);
            Assert.Equal(10f, objective.GetLeaderboardPercentileTier(5, 200).Percentile);
            Assert.Equal("op_depot_pve", objective.OperationTargetId);

            var contract = events.GetInProgressEvents<TimeLimitedContractEvent>().First();
            // League 2 has one milestone with one reward; league 3 has none and gives an empty
            // sequence, not null.
            Assert.Equal(4, contract.GetMilestonesForLeague(2).Single().Rewards.Single().Quantity);
            Assert.Empty(contract.GetMilestonesForLeague(3));

            Assert.Equal("spring_menu.png", events.GetInProgressEvents<MenuImageEvent>().Single().Image.Name);
        }
    }
}

/*
 * Checks the meta-game tables loaded at start. Each test reads a named table through the meta-game
 * object's MetagameComponent and compares its lookups with fixed values, so the tests rely on the
 * table contents that Start loads. The constructor must run Start before it reads the profile and
 * meta-game components, because both come from the started world. The crate and contract checks
 * drive small state machines step by step and test the flags after each step.
 */
using System;
using System.Linq;
using Game.Host;
using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The meta-game tables, read through the start's meta-game object.
    /// </summary>
    public class MetaGameTablesTests : StartedWorldTest
    {
        /// <summary>
        /// xUnit makes a new instance for each fact, so the constructor runs again and every test
        /// gets its own profile to add mercs to.
        /// </summary>
        private readonly PlayerProfileComponent profile;
        private readonly MetagameComponent metagame;

        public MetaGameTablesTests()
        {
            Start();
            profile = world.GetProfileComponent();
            metagame = world.GetMetaGame().GetComponent<MetagameComponent>();
        }

        [Fact]
        public void MercProgressionTables()
        {
            // Damian has 15 xp and one silencer mod. The build below is expected to put him at
            // level 2, with his next upgrade at level 3, a quarter of the way there (0.25).
            var damian = new Merc.ShortDef("Damian") { Xp = 15 };
            damian.Mods["Muzzle_Silencer"] = 1;
            profile.Mercs.Add(damian);
            var merc = world.GetMetaGame().GetComponent<MercsComponent>().GetBuiltMerc("Damian", profile);
            Assert.Equal(new object[] { 2, 3, 0.25f }, new object[] { merc.Level, merc.NextUpgrade.Level, merc.XpProgression });
            Assert.Equal(3, metagame.GetTable<MercUpgradesCollection>("MercUpgrades_Damian").GetMaxSlots());

            var mods = metagame.GetTable<ModsMetaDataCollection>("ModsMeta");
            // Find is given a rarity and returns the silencer entry, so this lookup goes by
            // rarity, not by id.
            var silencer = mods.Find("Rare");
            Assert.Equal("Muzzle_Silencer", silencer.Id);
            // ModMeta pairs a mod entry with the merc. The silencer has value 1 in Damian's mods,
            // which is its SlotId. scope_red is not in his mods, so it is not equipped.
            Assert.Equal(1, new ModMeta(silencer, damian).SlotId);
            Assert.False(new ModMeta(mods["scope_red"], damian).IsEquipped);
            Assert.Equal(new[] { "Scope", "Muzzle" }, metagame.GetTable<ModsMetaDataSpecsCollection>("ModsMetaSpecs").FindAllSubCategories(ModMetaData.Category.Attachment));

            // GetLowerRarity steps down one rarity: Epic gives Rare, and Common stays Common at
            // the bottom. An id it doesn't know also gives Common, with no exception.
            var rarities = metagame.GetRaritySpecs(profile);
            Assert.Equal(new[] { "Rare", "Common", "Common" }, new[] { "Epic", "Common", "Unknown" }.Select(x => rarities.GetLowerRarity(x).Id));
        }

        [Fact]
        public void EnergyCrateSlots()
        {
            // A new crate is closed and waiting for the player. A deadline five minutes ahead plus
            // Launch starts its timer, so it stops waiting. A deadline one second in the past
            // counts as finished against the profile's server time.
            var crate = new EnergyCrate("slot1") { CrateId = "Crate_Free" };
            Assert.True(crate.IsClosed && crate.IsWaitingForUserAction(profile));
            crate.Deadline = profile.GetServerTime().AddMinutes(5);
            crate.Launch();
            Assert.False(crate.IsTimerFinished(profile) || crate.IsWaitingForUserAction(profile));
            crate.Deadline = profile.GetServerTime().AddSeconds(-1);
            Assert.True(crate.IsTimerFinished(profile));
            // After Validate the crate is valid, and Empty leaves it both empty and closed again.
            crate.Validate();
            Assert.True(crate.IsValid);
            crate.Empty();
            Assert.True(crate.IsEmpty && crate.IsClosed);
        }

        [Fact]
        public void LookupTables()
        {
            // Arenas are picked by player level: level 7 falls in arena 2, and level 0 matches no
            // arena, so the result is null.
            var arenas = metagame.GetTable<AsyncArenasCollection>("AsyncArenas");
            Assert.Equal(2, arenas.FindArenaByPlayerLevel(7).Id);
            Assert.Null(arenas.FindArenaByPlayerLevel(0));

            // The contract goes through Launch, Finish with a win, Claim and Reset in that order.
            // Each step moves its flags on, and Reset makes it available again.
            var contract = new AsyncContractInfo("rival");
            contract.Launch("squad", DateTime.UtcNow);
            Assert.True(contract.Launched && contract.InProgress);
            contract.Finish(true, 3);
            Assert.True(contract.Won && contract.ToClaim);
            contract.Claim();
            Assert.True(contract.Claimed && !contract.ToClaim && !contract.InProgress);
            contract.Reset();
            Assert.True(contract.Available);

            var trophies = metagame.GetTable<ClanTrophiesWeightDataCollection>("ClanTrophiesWeight");
            // Rank 5 maps to Top and rank 30 to Middle. Rank 2000 is past every band, so
            // GetDataFromRank gives null, and ?. keeps the Id read from throwing.
            Assert.Equal(new[] { "Top", "Middle", null }, new[] { 5, 30, 2000 }.Select(x => trophies.GetDataFromRank(x)?.Id));

            // ClaimedCount counts only claimed list entries. The Claimed flag on Assignments
            // itself doesn't make IsAllClaimed true while one entry is still unclaimed.
            var assignments = new Assignments { Claimed = true };
            assignments.List.Add(new AchievementData { Claimed = true });
            assignments.List.Add(new AchievementData());
            Assert.Equal(1, assignments.ClaimedCount);
            Assert.False(assignments.IsAllClaimed());
            var specs = metagame.GetTable<AssignmentsSpecsCollection>("AssignmentsSpecs");
            Assert.Equal("AssignmentRewards_Kills2", specs["Kills"].GetRewardTable(2));
            Assert.Null(specs["Wins"].GetRewardTable(2));
            Assert.Equal(2, specs.GroupsCount());

            var forced = metagame.GetTable<BlackMarketForceContentCollection>("BlackMarketForceContent");
            Assert.True(forced["1"].Slots[1].IsSpecialOffer);
            Assert.False(forced["1"].Slots[2].IsSpecialOffer || forced["2"].Slots[1].IsSpecialOffer);
            // The cost table's name comes from league 1's entry in BlackMarketLeagues. The lookup
            // chains league to table name, then rarity to cost: Rare costs 250.
            var costs = metagame.GetTable<BlackMarketCostDataCollection>(metagame.GetTable<BlackMarketLeagues>("BlackMarketLeagues")["1"].TableName);
            Assert.Equal(250, costs.GetByRarity("Rare").Cost);
        }
    }
}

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
            var damian = new Merc.ShortDef("Damian") { Xp = 15 };
            damian.Mods["Muzzle_Silencer"] = 1;
            profile.Mercs.Add(damian);
            var merc = world.GetMetaGame().GetComponent<MercsComponent>().GetBuiltMerc("Damian", profile);
            Assert.Equal(new object[] { 2, 3, 0.25f }, new object[] { merc.Level, merc.NextUpgrade.Level, merc.XpProgression });
            var upgrades = metagame.GetTable<MercUpgradesCollection>("MercUpgrades_Damian");
            Assert.Equal(30, upgrades.GetCumulativeXpByLevel(3));
            Assert.Equal(3, upgrades.GetMaxSlots());

            Assert.Equal("#FFD700", metagame.GetTable<MercTiersCollection>("MercTiers")["gold"].Color);

            var mods = metagame.GetTable<ModsMetaDataCollection>("ModsMeta");
            var silencer = mods.Find("Rare");
            Assert.Equal("Muzzle_Silencer", silencer.Id);
            Assert.Equal(1, new ModMeta(silencer, damian).SlotId);
            Assert.False(new ModMeta(mods["scope_red"], damian).IsEquipped);
            Assert.Equal(new[] { "Scope", "Muzzle" }, metagame.GetTable<ModsMetaDataSpecsCollection>("ModsMetaSpecs").FindAllSubCategories(ModMetaData.Category.Attachment));

            var rarities = metagame.GetRaritySpecs(profile);
            Assert.Equal(new[] { "Rare", "Common", "Common" }, new[] { "Epic", "Common", "Unknown" }.Select(x => rarities.GetLowerRarity(x).Id));

            Assert.Equal(new[] { "Crates", "Currency" }, metagame.GetTable<ShopDataTabsCollection>("ShopTabs").Select(x => x.Id));
        }

        [Fact]
        public void CratesFreeDataEnergySlotsAndRarities()
        {
            var free = metagame.GetTable<GenericListTable<CrateFreeData>>("CrateFree").Single();
            Assert.Equal(new object[] { "Crate_Free", 240, 2 }, new object[] { free.CrateId, free.Timer, free.Max });

            var crate = new EnergyCrate("slot1") { CrateId = free.CrateId };
            Assert.True(crate.IsClosed && crate.IsWaitingForUserAction(profile));
            crate.Deadline = profile.GetServerTime().AddMinutes(5);
            crate.Launch();
            Assert.False(crate.IsTimerFinished(profile) || crate.IsWaitingForUserAction(profile));
            crate.Deadline = profile.GetServerTime().AddSeconds(-1);
            Assert.True(crate.IsTimerFinished(profile));
            crate.Validate();
            Assert.True(crate.IsValid);
            crate.Empty();
            Assert.True(crate.IsEmpty && crate.IsClosed);

            Assert.Equal("Rare", metagame.GetTable<CratesRarityCollection>("CratesRarity")["2"].Rarity);
        }

        [Fact]
        public void LookupTables()
        {
            var arenas = metagame.GetTable<AsyncArenasCollection>("AsyncArenas");
            Assert.Equal(2, arenas.FindArenaByPlayerLevel(7).Id);
            Assert.Null(arenas.FindArenaByPlayerLevel(0));
            Assert.Equal(new[] { 10f, 25f, 50f }, metagame.GetTable<AsyncWinStreaksCollection>("AsyncWinStreaks").Select(x => x.PointsWon));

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
            Assert.Equal(new[] { "Top", "Middle", null }, new[] { 5, 30, 2000 }.Select(x => trophies.GetDataFromRank(x)?.Id));

            Assert.Equal(50, new DailyBattleMilestone(50).Points);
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
            var offer = forced["1"].Slots[1];
            Assert.Equal(new object[] { "MercPortrait_Damian", true, 10, 50 }, new object[] { offer.Content, offer.IsSpecialOffer, offer.Amount, offer.Price });
            Assert.False(forced["1"].Slots[2].IsSpecialOffer || forced["2"].Slots[1].IsSpecialOffer);
            var costs = metagame.GetTable<BlackMarketCostDataCollection>(metagame.GetTable<BlackMarketLeagues>("BlackMarketLeagues")["1"].TableName);
            Assert.Equal(250, costs.GetByRarity("Rare").Cost);

            var carousel = metagame.GetTable<CarouselInfos>("Carousel_Basic").ToList();
            Assert.Equal(new[] { "WeaponCamo", "Damian", "3" }, new[] { carousel[1].RewardType, carousel[1].Subtype, carousel[1].Subtype2 });
            Assert.Null(carousel[2].Subtype);
        }
    }
}

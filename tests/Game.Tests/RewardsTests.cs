/*
 * Claims rewards into the started world's profile and checks what changes. RewardHelper makes each
 * reward from an item id, a quantity and a shared tracking source, and the reward is then claimed
 * against the world and the profile. An id that matches no reward type gives null and logs a
 * warning. The VIP tests read levels from points and run the GetOneTimeRewards command. That
 * command's answer to the callback is read back from the log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Host;
using Ixtarex.Engine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Rewards made from their table type and claimed into the profile, and the VIP levels, on the
    /// start's menu.
    /// </summary>
    public class RewardsTests : StartedWorldTest
    {
        private readonly PlayerProfileComponent profile;
        /// <summary>
        /// Every claim in these tests is tracked as CRM reward income.
        /// </summary>
        private readonly RewardItem.TrackingSource source = new RewardItem.TrackingSource { From = GameTrackingComponent.IncomeSource.CRM_REWARD };

        public RewardsTests()
        {
            Start();
            profile = world.GetProfileComponent();
        }

        private void Claim(string itemId, int quantity)
        {
            RewardHelper.CreateRewardItem(itemId, quantity, source).Claim(world, profile);
        }

        [Fact]
        public void CardRewardsAddTheCardOrItsXp()
        {
            // The only 1-star card of league 1 is card 1.
            Claim("Card_1_1", 2);
            // Card rewards add their quantity as xp. Card_1_1 with quantity 2 gives card 1 an xp
            // of 2, and two CardSpecific_3 claims give 1 + 3 = 4.
            Claim("CardSpecific_3", 1);
            Claim("CardSpecific_3", 3);

            Assert.Equal(2, profile.GetCard("1").Xp);
            Assert.Equal(4, profile.GetCard("3").Xp);
        }

        [Fact]
        public void ARolledCardRewardGivesOneItemPerLeague()
        {
            // VipRewards_1 gives exactly one reward: type Card, subtypes "1" and "1", quantity 2.
            var rewards = world.LevelComponents.GetChildByName("Rewards").GetComponent<RewardComponent>()
                .GetRewardsFromTableName("VipRewards_1", profile, GameTrackingComponent.IncomeSource.CRM_REWARD);

            var card = rewards.Single();
            Assert.Equal(new object[] { "Card", "1", "1", 2 }, new object[] { card.Type, card.Subtype, card.Subtype2, card.Quantity });
        }

        [Fact]
        public void TableRewardsChangeTheProfileAsTheyNameIt()
        {
            profile.SoftCurrency = 500;
            profile.HardCurrency = 20;
            profile.PlayerXP = 300;
            profile.AgeGate = 18;
            profile.Datacenter = "eu";
            profile.AddCard(new Card.ShortDef("2"), 1);

            // Reset rewards set their field to the claimed quantity: soft currency becomes 10, and
            // hard currency, xp and age gate become 0. ResetDatacenter sets the datacenter to null
            // even with quantity 1.
            Claim("VipPoint", 50);
            Claim("ResetSoftCurrency", 10);
            Claim("ResetHardCurrency", 0);
            Claim("ResetPlayerXP", 0);
            Claim("ResetAgeGate", 0);
            Claim("ResetDatacenter", 1);
            Claim("KillSignature_Avatar_Skull", 1);

            Assert.Equal(new object[] { 50, 10, 0, 0, 0, null }, new object[] { profile.VipPoints, profile.SoftCurrency, profile.HardCurrency, profile.PlayerXP, profile.AgeGate, profile.Datacenter });
            Assert.Equal(new[] { "Skull" }, profile.SignatureAvatars);
            Assert.Equal("Menus/assets/png/killsignature/Skull.png", RewardHelper.CreateRewardItem("KillSignature_Avatar_Skull", 1, source).GetImage(world, profile));

            // ResetProfile clears the cards, the signature avatars and the VIP points.
            Claim("ResetProfile", 1);
            Assert.Empty(profile.Cards);
            Assert.Empty(profile.SignatureAvatars);
            Assert.Equal(0, profile.VipPoints);
        }

        [Fact]
        public void AnUnknownRewardTypeMakesNoReward()
        {
            // No reward type matches "Nothing", so no item is made.
            Assert.Null(RewardHelper.CreateRewardItem("Nothing_1", 1, source));
            Assert.Contains("warning: no reward type for Nothing_1", log);
        }

        [Fact]
        public void VipLevelsGiveAccessSlotsAndOneTimeRewards()
        {
            var vip = profile.GetComponent<VipComponent>();
            // 100 points reach level 1 and 350 reach level 2. 250 points are 50 short, so the next
            // level starts at 300. At 1500 points no further level remains, so 0 points are
            // required.
            Assert.Equal(new[] { 0, 1, 2 }, new[] { vip.GetVipLevelFromPoints(99), vip.GetVipLevelFromPoints(100), vip.GetVipLevelFromPoints(350) });
            Assert.Equal(50, vip.GetPointsRequiredForNextLevel(250));
            Assert.Equal(0, vip.GetPointsRequiredForNextLevel(1500));
            // Access to the black market starts at VIP level 2, which has 2 slots.
            Assert.False(vip.GetAccessToBlackMarket(1));
            Assert.True(vip.GetAccessToBlackMarket(2));
            Assert.Equal(2, vip.GetBlackMarketSlotNumber(2));

            profile.VipPoints = 300;
            profile.IsValidDeveloper = true;
            // With 300 points (level 2) and the developer flag, the call claims that level's
            // one-time rewards. It logs the answer for callback cb as JSON with Param1 1 and the
            // list of rewards.
            Program.Execute(world, "call GetOneTimeRewards cb", new StringWriter());

            var answer = log.Single(x => x.StartsWith("ui: cb"));
            Assert.StartsWith("ui: cb {\"Param1\":1,\"Param2\":[{\"id\":\"CardSpecific_3\"", answer);
            Assert.Contains("\"id\":\"KillSignature_Avatar_Skull\"", answer);
            Assert.Equal(1, profile.GetCard("3").Xp);
            Assert.Equal(new[] { "Skull" }, profile.SignatureAvatars);
        }

        [Fact]
        public void OneTimeRewardsAreForDevelopersOnAVipLevelWithRewards()
        {
            var cards = profile.Cards.Count;
            profile.VipPoints = 300;
            Program.Execute(world, "call GetOneTimeRewards cb", new StringWriter());
            profile.IsValidDeveloper = true;
            profile.VipPoints = 1000;
            Program.Execute(world, "call GetOneTimeRewards cb", new StringWriter());

            // The first call, without the developer flag, gives Param1 1 and an empty list. At
            // 1000 points the answer is Param1 0 alone, and no cards are added.
            Assert.Equal(new[] { "ui: cb {\"Param1\":1,\"Param2\":[]}", "ui: cb {\"Param1\":0}" }, log.Where(x => x.StartsWith("ui: cb")));
            Assert.Equal(cards, profile.Cards.Count);
        }
    }
}

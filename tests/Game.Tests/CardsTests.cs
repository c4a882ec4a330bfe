/*
 * Checks the card calls the start's menu answers. Call sends a typed "call" line; the text after
 * "result: " is parsed as JSON, and level-up calls answer through "ui: cb" lines gathered in log.
 * Each test first edits the profile component directly, then checks the calls against that state
 * and reads the profile back to see what they changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Host;
using Ixtarex.Engine;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The card collection on the start's menu, through typed call lines.
    /// </summary>
    public class CardsTests : StartedWorldTest
    {
        private readonly PlayerProfileComponent profile;

        public CardsTests()
        {
            // The world must be started first, because the profile component is read from that
            // world.
            Start();
            profile = world.GetProfileComponent();
        }

        [Fact]
        public void InventoryAndDetailsShowTheCardsWithLevelXpAndStats()
        {
            profile.AddCard(new Card.ShortDef("3"), 4);

            // Adding 4 to card "3" shows at inventory position 1 as xpInLevel 4, which is enough
            // to flag an upgrade.
            var inventory = JObject.Parse(Call("call GetCardsInventory").Substring("result: ".Length))["inventory"];
            // The saved profile's grenade, air support and bomber come first.
            Assert.Equal(new[] { "1", "3", "4", "2", "5", "6", "7", "8" }, inventory.Select(x => (string)x["id"]));
            Assert.Equal(new[] { true, true, true, false, false, false, false, false }, inventory.Select(x => (bool)x["found"]));
            Assert.Equal(1, (int)inventory[1]["index"]);
            Assert.Equal(4, (int)inventory[1]["xp"]["xpInLevel"]);
            Assert.True((bool)inventory[1]["upgradeAvailable"]);

            var details = JObject.Parse(Call("call GetCardDetails 1").Substring("result: ".Length));
            // Radius is the same at every level, so only Damage is shown.
            Assert.Equal("Damage", (string)details["stats"].Single()["type"]);
            Assert.Equal("stat.Damage", (string)details["stats"][0]["locId"]);
            Assert.Equal("120", (string)details["nextUpgradeBenefits"][0]["value"]);

            // An unknown card gives an empty answer instead of JSON, and the failure shows only as
            // an error line in log.
            Assert.Equal("", Call("call GetCardDetails 9"));
            Assert.Contains(log, x => x.StartsWith("error: GetCardDetails"));
        }

        [Fact]
        public void AFullCardThePlayerCanPayGoesUpOneLevelAndIsPaid()
        {
            // With 2 XP and 150 soft currency both checks pass; the drop to 50 shows that this
            // level-up of card 1 cost 100.
            profile.AddCard(new Card.ShortDef("1"), 2);
            profile.SoftCurrency = 150;

            Call("call CanCardLevelUp cb 1");
            Call("call LevelUpCard cb 1");

            Assert.Contains("ui: cb {\"id\":\"1\",\"xpValidated\":true,\"softCurrencyValidated\":true}", log);
            Assert.Contains("ui: cb {\"success\":true}", log);
            Assert.Equal(2, profile.GetCard("1").Level);
            Assert.Equal(50, profile.SoftCurrency);
        }

        [Fact]
        public void ACardShortOfXpOrSoftCurrencyStays()
        {
            // Card 1 with 1 XP fails on XP alone, while card 2 with 3 XP fails on currency alone,
            // so its cost is above the 100 held; neither failed level-up changes a level or the
            // currency.
            profile.AddCard(new Card.ShortDef("1"), 1);
            profile.AddCard(new Card.ShortDef("2"), 3);
            profile.SoftCurrency = 100;

            Call("call CanCardLevelUp cb 1");
            Call("call LevelUpCard cb 1");
            Call("call CanCardLevelUp cb 2");
            Call("call LevelUpCard cb 2");

            Assert.Equal(new[]
            {
                "ui: cb {\"id\":\"1\",\"xpValidated\":false,\"softCurrencyValidated\":true}",
                "ui: cb {\"success\":false}",
                "ui: cb {\"id\":\"2\",\"xpValidated\":true,\"softCurrencyValidated\":false}",
                "ui: cb {\"success\":false}",
            }, log.Where(x => x.StartsWith("ui: cb")));
            Assert.Equal(1, profile.GetCard("1").Level);
            Assert.Equal(1, profile.GetCard("2").Level);
            Assert.Equal(100, profile.SoftCurrency);
        }
    }
}

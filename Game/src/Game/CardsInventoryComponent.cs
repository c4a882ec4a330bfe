/*
 * Holds the card catalogue and builds per-player card views for the UI and for reward code.
 * ReadDatabase loads the specs table, one upgrade table per card keyed by card id, and a stat
 * localisation table. It runs only after the component is created and both a database and a specs
 * table name exist. GetBuiltCard merges a spec with the player's owned copy and the current and
 * next upgrade rows. The native UI handlers, the random draws and level-up all go through it and
 * read the loaded collections without null checks, so they depend on ReadDatabase having run.
 * Level-up goes through a remote request that checks XP and soft currency before changing the
 * profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Ixtarex.Engine;
using Ixtarex.Util;
using Game;

namespace Game
{
    [Component("Game Specific/MetaGame/Cards", false)]
    [KeepInHeadlessMode(true)]
    public class CardsInventoryComponent: PropertyTableComponent
    {
        /// <summary>
        /// One shared generator serves every random draw, so repeated draws within a session
        /// differ.
        /// </summary>
        private Random randomGenerator;
        private string cardsSpecsTableName;
        private string cardsStatsTableName;
        private CardsDataSpecsCollection cardsSpecs;
        /// <summary>
        /// Keyed by card id. Entries exist only for specs that name an upgrade table, and a reload
        /// overwrites entries but never removes them.
        /// </summary>
        private Dictionary<string, CardsUpgradesCollection> upgradesCollections;
        private CardsStatsDataCollection cardsStats;

        protected UIComponent UI { get; private set; }

        public override void OnStart()
        {
            base.OnStart();
            UI = World.GetUI();
            if (null != UI)
            {
                // These names are the functions the UI calls. Both Action registrations report
                // their results by dispatching a UI event named by the callback argument, not by
                // returning a value.
                UI.OverrideNativeFunction("LevelUpCard", new Action<string, string>(NativeLevelUpCard));
                UI.OverrideNativeFunction("GetCardsInventory", new Func<object>(NativeGetCardsInventory));
                UI.OverrideNativeFunction("GetCardDetails", new Func<string, object>(NativeGetCardDetails));
                UI.OverrideNativeFunction("CanCardLevelUp", new Action<string, string>(NativeCanLevelUp));
            }

          
        }

        [Choice("Table_Values")]
        public string CardsSpecsTableName { 
            get { return cardsSpecsTableName; }
            set { NotifySet(ref cardsSpecsTableName, value, "CardsSpecsTableName"); }
        }

        [Choice("Table_Values")]
        public string CardsStatsTableName
        {
            get
            {
                return cardsStatsTableName;
            }
            set
            {
                NotifySet(ref cardsStatsTableName, value, "CardsStatsTableName");
            }
        }     

        public CardsDataSpecsCollection Specs
        {
            get
            {
                return cardsSpecs;
            }
            private set
            {
                cardsSpecs = value;
            }
        }                

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (!Created)
                return;
            // Only a change to the specs table name triggers a refresh. A new stats table name
            // takes effect at the next refresh or activation.
            if (propertyName == "CardsSpecsTableName")
            {
                RefreshTable();
            }            
        }

        protected override void OnTableRefreshed()
        {
            base.OnTableRefreshed();
            ReadDatabase();
            
        }

        public override void OnActivate()
        {
            base.OnActivate();
            ReadDatabase();            
        }
        public CardsInventoryComponent()
        {

            upgradesCollections = new Dictionary<string, CardsUpgradesCollection>();
            randomGenerator = new Random();
        }

        private void ReadDatabase()
        {
            if (!Created || Database == null || null == CardsSpecsTableName)
                return;
            cardsSpecs = GetTable<CardsDataSpecsCollection>(CardsSpecsTableName);
            cardsSpecs.ForEach(specs =>
            {
                if (specs.UpgradeTableName != null)
                {
                    // The raw table is fetched by name and copied into the typed collection before
                    // it is stored for the card.
                    var table = Database.Tables[specs.UpgradeTableName];
                    var collection = GetTable<CardsUpgradesCollection>(specs.UpgradeTableName);
                    collection.FillWithDataTable(table);
                    upgradesCollections[specs.Id] = collection;
                }
            });

            cardsStats = GetTable<CardsStatsDataCollection>(CardsStatsTableName);
        }

        public Card GetBuiltCard(string cardId, PlayerProfileComponent profile)
        {            
            if (string.IsNullOrEmpty(cardId))
                return null;
            // A card the player does not own keeps the bare id-only card, and only an owned copy
            // sets Found. Locked is always the inverse of Found.
            var card = new Card(cardId);
            var playerShortCard = profile?.GetCard(cardId);
            if (playerShortCard != null)
            {
                card = new Card(playerShortCard);
                card.Found = true;
            }
            card.Locked = !card.Found;
            card.Specs = cardsSpecs[cardId];	
            card.Upgrade = FindUpgrade(cardId, card.Level);
            // Asks for the level after the resolved upgrade, falling back to the card's own level.
            // For example, a level-3 card asks for level 4, and a null result means there is no
            // further upgrade.
            card.NextUpgrade = FindUpgrade(cardId, (card.Upgrade?.Level ?? card.Level)+1);
            card.Stats = GetBuiltStats(card.Specs, card.Upgrade);
            card.IsEquipped = IsEquipped(cardId, profile);
            return card;
        }

        /// <summary>
        /// Returns an empty list when upgrade is null, so a card with no next upgrade shows no
        /// upgrade benefits. Each stat's label comes from GetStatLoc.
        /// </summary>
        public List<CardStat> GetBuiltStats(CardDataSpecs specs, CardUpgrade upgrade)
        {
            var stats = new List<CardStat>();
            if (upgrade != null)
            {
                foreach (var stat in upgrade.Stats)
                {
                    var newStat = new CardStat();                    
                    newStat.type = stat.Key;
                    newStat.locId = GetStatLoc(stat.Key);
                    newStat.value = stat.Value;
                    stats.Add(newStat);
                }
            }
            return stats;
        }
               
        public object NativeGetCardsInventory()
        {
            var profile = World.GetProfileComponent();
            var cardsInventory = new List<object>();
            int unlockCount = 0;
            // Unlocked cards are inserted at the front in spec order, and locked ones are
            // appended. For example, specs A (locked), B and C (unlocked) yield B, C, A.
            for (var i = 0; i < cardsSpecs.Count(); i++)
            {
                var specs = cardsSpecs.ElementAt(i);
                var card = GetBuiltCard(specs.Id, profile);
                var cardObject = GetCardObject(specs.Id,profile);
                if (card.Locked)
                {
                    cardsInventory.Add(cardObject);                                        
                } else
                {
                    cardsInventory.Insert(unlockCount,cardObject);
                    unlockCount++;
                }
            }
            return new { inventory = cardsInventory };
        }

        public object NativeGetCardDetails(string id)
        {
            var profile = World.GetProfileComponent();
            return GetCardObject(id, profile);
        }

        public object GetCardObject(string id, PlayerProfileComponent profile)
        {
            var currencies = World.GetMetaGame().GetComponent<CurrenciesComponent>();            
            var card = GetBuiltCard(id, profile);
            // With no next upgrade this is empty, so nextUpgradeBenefits is empty too.
            var nextUpgradeStats = GetBuiltStats(card.Specs, card.NextUpgrade);

            //card can't be upgreaded if next upgrade is null
            var canUpgrade = card.NextUpgrade != null;
            //card can upgrade
            canUpgrade = canUpgrade && card.XpProgression == 1f;
            
            return new
            {
                id = card.Id,
                index = card.Level,
                title = card.Specs.LocId,
                description = card.Specs.DescLocId,
                durabilityLoc = "CARDINTRO_DURABILLEFT",
                image = card.Specs.Image,
                xp = new { xpInLevel = card.XpInLevel, xpLevelMax = card.XpRangeInLevel },
                crystal = new { cost = card.Specs.CostToCast, icon = currencies.GetImagePath(profile.FedId, "HardCurrency") },
                stars = card.Specs.Rarity,                
                category = card.Specs.Category,
                stats = GetShowableStats(card, card.Stats),
                nextUpgradeBenefits = GetShowableStats(card, nextUpgradeStats),
                isEquipped = card.IsEquipped,
                league = card.Specs.League,
                upgradeAvailable = canUpgrade,
                found = card.Found,
                canBePresentedOnWin = false
            };

        }

        private List<CardStat> GetShowableStats(Card card, List<CardStat> stats)
        {
            var showableStats = new List<CardStat>();
            // The dictionary indexer throws KeyNotFoundException for a card without an upgrade
            // table. The card id must therefore have been loaded from a spec that names one.
            var upgrades = upgradesCollections[card.Id];
            foreach (var stat in stats)
            {
                if (upgrades.IsStatShowable(stat.type))
                    showableStats.Add(stat);
            }
            return showableStats;
        }

        /// <summary>
        /// Reports the XP and soft-currency checks separately so the UI can say which one fails.
        /// The currency check stays false when no next upgrade exists.
        /// </summary>
        public void NativeCanLevelUp(string callback, string cardId)
        {
            var profile = World.GetProfileComponent();
            var card = GetBuiltCard(cardId, profile);
            var xpCanUpgrade = card.XpProgression >= 1f;
            
            var softCurrencyCanUpgrade = false;
            if (card.NextUpgrade != null)
            {       
                softCurrencyCanUpgrade = card.NextUpgrade.Cost <= profile.SoftCurrency;
            }
            UI?.DispatchEvent(callback, new { id = cardId, xpValidated = xpCanUpgrade, softCurrencyValidated = softCurrencyCanUpgrade});
        }

        public void NativeLevelUpCard(string callback, string cardId)
        {
           // Runs the level-up without awaiting it, tied to the level's cancellation token. The
           // result reaches the UI through the callback event in LevelUpCard.
           LevelUpCard(callback, cardId, World.LevelCancellationToken).FireAndForgetTask();
        }

        public async Task<bool> LevelUpCard(string callback, string cardId, CancellationToken ct)
        {
            var success = await LevelUpCardRequest(cardId, ct);
            UI.DispatchEvent(callback, new { success = success });
            return success;
        }

        [Remote(RemoteAttribute.Permission.All, RemoteAttribute.Permission.All, true)]
        private async Task<bool> LevelUpCardRequest(string cardId, CancellationToken ct, RemoteSource source = null)
        {
            var request = this.RemoteRequest();
            // When the remote layer says to invoke, the same call is forwarded and its boolean
            // result is returned unchanged. Otherwise the checks below run locally against the
            // profile for source.
            if (request.ShouldInvoke)
            {
                return (bool)await request.InvokeAsync(cardId, ct);
            }

            var profile = World.GetProfileComponent(source);
            var card = GetBuiltCard(cardId,profile);
            if (card == null)
                return false;
            // Fails without changes when the card is at its last upgrade or the player cannot pay.
            if (card.NextUpgrade == null || card.NextUpgrade.Cost > profile.SoftCurrency)
                return false;
            if (card.XpProgression >= 1f)
            {
                // Changes the profile's stored copy, not the built card, so the next GetBuiltCard
                // reflects the new level. For example, 500 soft currency with a cost of 300 leaves
                // 200. XP is not deducted here.
                var shortCard = profile.GetCard(cardId);
                shortCard.Level += 1;                
                profile.SoftCurrency -= card.NextUpgrade.Cost;
                return true;
            }
            return false;
        }

        private bool IsEquipped(string cardId, PlayerProfileComponent profile)
        {
            return false;
        }

        /// <summary>
        /// Draws uniformly among specs of the given rarity and returns that spec's League. For
        /// example, leagues 1, 1, 3 give league 1 with a 2/3 chance. Returns -1 when no spec has
        /// that rarity.
        /// </summary>
        public int GetRandomTiers(int stars)
        { 
            List<CardDataSpecs> specsByStars = new List<CardDataSpecs>();
            cardsSpecs.ForEach(spec => 
            {
                if(spec.Rarity == stars)
                    specsByStars.Add(spec);
            });
            if (specsByStars.Count > 0)
            {
                // Random.Next excludes its upper bound, so the index always falls within the list.
                return specsByStars[randomGenerator.Next(0, specsByStars.Count)].League;
            }
            else
                return -1;
        }

        /// <summary>
        /// Like GetRandomTiers, but filters on both rarity and league and returns the id, or null
        /// when nothing matches.
        /// </summary>
        public string GetRandomCardId(int stars, int tiers)
        {
            List<CardDataSpecs> specsByStars = new List<CardDataSpecs>();
            cardsSpecs.ForEach(spec =>
            {
                if (spec.Rarity == stars && spec.League == tiers)
                    specsByStars.Add(spec);
            });
            if (specsByStars.Count > 0)
            {
                return specsByStars[randomGenerator.Next(0, specsByStars.Count)].Id;
            }
            else
                return null;
        }
                
        /// <summary>
        /// Returns null when no spec matches both values. Otherwise the card is built against the
        /// given profile.
        /// </summary>
        public Card GetRandomCard(int stars, int tiers, PlayerProfileComponent profile)
        {
            string cardId = GetRandomCardId(stars, tiers);
            if (null == cardId)
                return null;
            return GetBuiltCard(cardId, profile);
        }

        /// <summary>
        /// Null when the card has no upgrade table. Which row matches a level is decided by the
        /// collection's Find.
        /// </summary>
        public CardUpgrade FindUpgrade(string cardId, int level)
        {
            if (upgradesCollections.Keys.Contains(cardId))
            {
                return upgradesCollections[cardId].Find(level);
            }
            else
                return null;            
        }

        public CardUpgrade FindUpgradeByXp(string cardId, int xp)
        {
            if (upgradesCollections.Keys.Contains(cardId))
            {
                return upgradesCollections[cardId].FindByXp(xp);
            }
            else
                return null;
        }
              
        /// <summary>
        /// Falls back to the raw stat name when the stats table has no row for it, so the UI still
        /// gets a label.
        /// </summary>
        public string GetStatLoc(string statName)
        {
            var res = cardsStats[statName];
            if (res != null)
                return res.LocId;
            return statName;
        }

        #region Test methods
        [Verb]
        public void CallNative()
        {
            if (UI != null)
            {
                // Builds the object for card "1" and discards it, which only exercises the UI
                // object path.
                GetCardObject("1", World.GetProfileComponent());
            }
        }

        /// <summary>
        /// Adds one copy of every spec's card and returns the number of specs processed.
        /// </summary>
        public int UnlockAllCards(PlayerProfileComponent profile)
        {
            int count = 0;
            cardsSpecs.ForEach(specs => {
                var builtCard = GetBuiltCard(specs.Id, profile);
                profile.AddCard(builtCard.GetShortDef(),1);
                count++;
            });
            return count;
        }

        public void LevelUpAllCards(PlayerProfileComponent profile)
        {
            cardsSpecs.ForEach(specs => {
                var builtCard = GetBuiltCard(specs.Id, profile);
                if (builtCard == null)
                {
                    builtCard = GetBuiltCard(specs.Id, profile);
                    
                }
                // Int32.MaxValue selects the upgrade row with the highest XP requirement. That
                // amount is added as the card quantity, and the stored level is set to match.
                var upgrade = FindUpgradeByXp(specs.Id, Int32.MaxValue);
                profile.AddCard(builtCard.GetShortDef(), upgrade.XPRequired);
                profile.GetCard(specs.Id).Level = upgrade.Level;
            });       
        }

        #endregion
    }
}

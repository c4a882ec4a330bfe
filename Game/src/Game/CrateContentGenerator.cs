/*
 * Builds crate contents from database tables. A per-league loot table lists reward rows, each with
 * a drop percentage and a quantity range, and rows whose type contains "random" draw one entry
 * from a weighted pool of portraits, skins or kill signatures. The constructor loads crate specs
 * and portrait limits. GenerateCratesRewards resolves the tables, where a ShopCrateEvent
 * configuration can override the specs. It rolls each row with the profile's crate RNG, removes
 * drawn entries from their pool so one crate cannot repeat them, and optionally claims the items.
 * The preview methods turn the same tables into display data without rolling.
 */
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class CrateContentGenerator
    {
        /// <summary>
        /// Table read by ApplyDynamicAdjustement; only row 0, column 1 is used, as the exponent
        /// applied to each portrait's XP ratio.
        /// </summary>
        public string DynamicWeightsTableName { get; set; } = "AgentDynamicWeights";
        public string ScenarioTableName { get; set; } = "CrateContentScenario";

        /// <summary>
        /// Keyed by crate id; GenerateCratesRewards and GetPotentialRewardsForCrate look up the
        /// crate's loot, portrait, skin and signature table names here.
        /// </summary>
        protected CratesSpecsCollection specsCollection;
        public CratesSpecsCollection Specs => specsCollection;
        /// <summary>
        /// Threshold rows scanned in table order by GetMercPortraitLimits, with row 0 serving as
        /// the fallback result.
        /// </summary>
        public CratePortaitLimitsCollection PortraitsLimits { get; set; }
        private Database Database { get; set; }

        /// <summary>
        /// One loot-table row: Type is either a reward id granted directly or a "random" pool
        /// selector, Percentage is compared against a 0 to 100 draw, and Min and Max bound the
        /// quantity.
        /// </summary>
        public class CrateReward : TableLoader.GenericElement<string>
        {
            public string Id { get; set; }
            public string Type { get; set; }
            public float Percentage { get; set; }
            public int Min { get; set; }
            public int Max { get; set; }

            /// <summary>
            /// Min 2 and Max 5 yield 2, 3, 4 or 5. It draws from GameRandom.NonDeterministic, not
            /// from the rng obtained through GetCrateRNG, so quantities are independent of that
            /// sequence.
            /// </summary>
            public int GetRandomQuantity()
            {
                // +1 because NextInt(min, max) is [min, max[ ( max EXCLUDED )
                return GameRandom.NonDeterministic.Next(Min, Max + 1);
            }
        }

        public class CrateRewards : TableLoader.CaseInsensitiveTable<CrateReward> { };


        /// <summary>
        /// The two names choose which database tables supply crate specs and portrait limits; both
        /// are fetched once, here.
        /// </summary>
        public CrateContentGenerator(Database database, string infoTableName, string modifiersTableName)
        {
            Database = database;
            specsCollection = Database.GetTable<CratesSpecsCollection>(infoTableName);
            PortraitsLimits = Database.GetTable<CratePortaitLimitsCollection>(modifiersTableName);
        }

        /* BANK FUNCTIONS */
        //--------------------------------------------------------------------------------

        private CrateWeightedItem PickRandomWeightedItem(List<CrateWeightedItem> pool, GameRandom rng)
        {
            // Cumulative-weight pick: with weights 2, 0, 3 the sum is 5, and a roll of 3.1 passes
            // the first item (0+2 is not above 3.1), skips the zero weight, and picks the third
            // because 2+3 exceeds 3.1.
            float sum = pool.Sum(x => x.Weight);
            float rand = rng.NextFloatInRange(0, sum), acc = 0;
            CrateWeightedItem res = null;

            for (int i = 0; i < pool.Count; i++)
            {
                var item = pool.ElementAt(i);
                // Items with zero or negative weight can never be chosen.
                if (item.Weight > 0 && acc + item.Weight > rand)
                {
                    res = item;
                    break;
                }
                acc += item.Weight;
            }

            // Null when the pool is empty, because the sum is 0 and the loop never runs, and also
            // whenever no item's running total passes the roll.
            return res;
            
        }

        /* USER FUNCTIONS */
        //--------------------------------------------------------------------------------


        public RewardItem GenerateCrate(PlayerProfileComponent profile, RewardItem.TrackingSource trackingSource)
        {
            // look up the amount of wins the player has, compared to what is on the schematic grant table.
            var schematicList = Database.Tables["SchematicsGranted"];
            string chestId;

            // The player's win count picks a row of the SchematicsGranted table, and the chosen id
            // is granted as a single item.
            chestId = GetGrantedCrateId(schematicList, profile.CratesTrackWinsCount);

            return RewardHelper.CreateRewardItem(chestId, 1, trackingSource);
        }


        /// <summary>
        /// looks up the amount of wins the player has, compared to what is on the schematic grant table.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="wins"></param>
        /// <returns></returns>
        public string GetGrantedCrateId(Database.Table table, int wins)
        {
            var indexIdx = table.GetFieldIndex("Index");
            var crateIdx = table.GetFieldIndex("SchematicGiven");
            // The last row's Index is the cycle length, so it must parse as a non-zero integer or
            // the modulo throws; with a last Index of 10, 23 wins give index 3.
            int modOperand = int.Parse(table.Rows.ElementAt(table.Rows.Count() - 1)[indexIdx].ToString(), System.Globalization.CultureInfo.InvariantCulture);
            var index = wins % modOperand;

            foreach (var wonCrate in table.Rows)
            {
                var currentIndex = int.Parse(wonCrate[indexIdx].ToString(), System.Globalization.CultureInfo.InvariantCulture);
                // The first row whose Index equals the remainder supplies the crate id.
                if (currentIndex == index)
                {
                    return wonCrate[crateIdx].ToString();
                }
            }
            // Reached when no Index matches, e.g. 20 wins with Indexes 1 to 10 gives 0, so row 0's
            // crate is granted.
            return table.Rows[0][crateIdx].ToString();
        }

        #region Portraits
        public CratePortaitLimits GetMercPortraitLimits(PlayerProfileComponent profile)
        {
            // ElementAt(0) requires the limits table to have at least one row.
            CratePortaitLimits limit = PortraitsLimits.ElementAt(0);
            // Total crates opened sums the counts in ClaimedCrates, and is 0 when the player has
            // none recorded.
            int cratesOpened = profile.ClaimedCrates != null ? profile.ClaimedCrates.Sum(x => x.Value) : 0;

            TimeSpan realTimepassed = DateTime.UtcNow - profile.InstallationDate;

            // thresholds are ordered in table from latest to earliest, pick the latest fitting threshold.
            foreach (var threshold in PortraitsLimits)
            {
                // Any one of the three conditions is enough. The loop keeps going, so the last
                // matching row in table order is returned; if no row matches, row 0 is returned.
                if ((threshold.CratesOpened <= cratesOpened || threshold.RealTime <= realTimepassed.TotalMinutes) || threshold.PlayTime <= profile.TotalPlayTime.TotalMinutes)
                {
                    limit = threshold;
                }
            }
            return limit;
        }


        /// <summary>
        /// Returns the # of merc unlocked per rarity
        /// </summary>
        public Dictionary<string, int> GetMercsUnlockedByRarity(PlayerProfileComponent profile)
        {
            // Counts only unlocked mercs, keyed by the rarity of the built merc definition;
            // rarities with no unlocked merc are absent rather than 0.
            var dico = new Dictionary<string, int>();
            var mercs = profile.World.GetMetaGame().GetComponent<MercsComponent>();
            foreach (var merc in profile.Mercs)
            {
                if (IsMercUnlocked(merc))
                {
                    // Rarity comes from the definition built for this profile, not from the
                    // profile's short entry.
                    var mercDef = mercs.GetBuiltMerc(merc.Id, profile);

                    if (!dico.Keys.Contains(mercDef.Currency.Rarity)) dico[mercDef.Currency.Rarity] = 0;
                    dico[mercDef.Currency.Rarity]++;
                }
            }
            return dico;
        }

        // SR-962 We want to modify the weight of a merc to adapt drops to player collection progress.
        public void ApplyDynamicAdjustement(List<CrateWeightedItem> portraits, PlayerProfileComponent profile)
        {
            // The exponent sits at row 0, column 1; a null cell falls back to 1, which makes the
            // scaling linear.
            var adjustementTable = Database.Tables[DynamicWeightsTableName];
            var adjMalusStr = adjustementTable.Rows[0][1];
            float adjMalus = adjMalusStr != null ? float.Parse(adjMalusStr.ToString(), System.Globalization.CultureInfo.InvariantCulture) : 1f;

            var mercs = profile.World.GetMetaGame().GetComponent<MercsComponent>();

            foreach (var w in portraits)
            {
                if (w.Weight <= 0) continue;
                // The portrait id's second underscore-separated part names the merc to look up.
                var mercKey = w.Id.Split('_')[1];
                var merc = mercs.GetMercByPortrait(mercKey, profile);
                var mercRarity = merc.Upgrade.XPRequired + merc.Xp;
                // The ratio is the merc's maximum cumulative XP divided by XPRequired plus current
                // Xp, with a zero denominator replaced by 1. For example, 1000 max against 250
                // gives 4.
                var maxNormalizedXp = (float)mercs.GetMaxCumulativeXp(merc.Id, profile) / (mercRarity != 0 ? mercRarity : 1);
                // Weights are changed in place: a ratio of 4 with exponent 0.5 doubles the weight,
                // so mercs further from their cap draw more often.
                var weight = w.Weight * Math.Pow(maxNormalizedXp, adjMalus);
                w.Weight = (float)weight;
            }
        }

        bool IsMercUnlocked(Merc merc)
        {
            return !merc.Locked;
        }
        bool IsMercUnlocked(Merc.ShortDef merc)
        {
            return !merc.Locked;
        }
        #endregion

        /* GENERATION FUNCTIONS */
        //--------------------------------------------------------------------------------

        public List<RewardItem> GenerateCratesRewards(string crateId, PlayerProfileComponent profile, RewardItem.TrackingSource trackingSource, int forceLeagueId = -1, bool autoClaim = true, ShopCrateEvent crate = null)
        {
            string tableName = null, mercsTableName = null, skinsTableName = null, camosTableName = null;

            // A non-negative forceLeagueId replaces the player's PVP league for table selection.
            int leagueId = (forceLeagueId < 0) ? profile.GetComponent<LeagueComponent>().PVPLeagueId : forceLeagueId;
            var content = new List<RewardItem>();
            // Every percentage roll and pool pick in this call draws from this rng, keyed by
            // tracking source and crate id, in loot-table row order.
            var rng = profile.GetCrateRNG(trackingSource.From.ToString(), crateId);
            var specs = specsCollection[crateId];

            if (crate != null)
            {
                // Without a configuration for this league the crate is dropped, so every table
                // name comes from specs.
                var conf = crate.GetConfigurationForLeague(leagueId);
                if(conf != null)
                {
                    tableName = conf.LootTable;
                    // Empty crate table names become null so the ?? fallbacks below use the specs
                    // tables instead.
                    mercsTableName = !String.IsNullOrEmpty(crate.PortraitsTable) ? crate.PortraitsTable : null;
                    skinsTableName = !String.IsNullOrEmpty(crate.SkinsTable) ? crate.SkinsTable : null;
                    camosTableName = !String.IsNullOrEmpty(crate.CamosTable) ? crate.CamosTable : null;

                    
                }
                else
                {
                    crate = null;
                }
                
            }

            // Unless a crate configuration supplied a table, specs must list one for this league.
            var tabName = (tableName == null) ? specs.TableNamesByLeague[leagueId] : tableName;
            var commonTable = GetTable<CrateRewards>(tabName);
            RewardItem item = null;

            // The portrait pool is copied into a list that the pick methods shrink as entries are
            // drawn.
            var mercs = GetTable<CrateWeightedItemCollection>(mercsTableName ?? specs.PortraitsTableName).ToList();
            // Merc ids are split into owned and locked lists, so portrait picks can prefer owned
            // mercs.
            var ownedMercs = profile.Mercs.Where(x => !x.Locked).Select(y => y.Id).ToList();
            var lockedMercs = profile.Mercs.Where(x => x.Locked).Select(y => y.Id).ToList();

            // The skin and kill-signature pools are null when no table name resolves for them.
            var mercSkins = string.IsNullOrEmpty(skinsTableName ?? specs.SkinsTableName) ? null : GetTable<CrateWeightedItemCollection>(skinsTableName ?? specs.SkinsTableName).ToList();
            var agentClass = string.IsNullOrEmpty(camosTableName ?? specs.KllSignaturesTableName) ? null : GetTable<CrateWeightedItemCollection>(camosTableName ?? specs.KllSignaturesTableName).ToList();

            foreach (var reward in commonTable)
            {
                int draw = rng.Next(0, 101);

                // The draw is an integer from 0 to 100, so Percentage 30 passes on 31 of 101
                // values, Percentage 100 always passes, and 0 never does.
                if (reward.Percentage == 0 || draw > reward.Percentage) continue;

                item = null;

                // The match on "random" ignores case, and the pool is chosen by the text before
                // the first underscore. A random type with any other prefix leaves pool null, so
                // the row adds nothing.
                if (reward.Type.ToLower().Contains("random"))
                {
                    CrateWeightedItem pool = null;
                    var fields = reward.Type.Split('_');

                    switch (fields[0])
                    {
                        case "MercPortrait":
                            pool = GetMercPortraitWeightItem(mercs, ownedMercs, lockedMercs, rng, profile);
                            break;
                        case "MercSkin":
                            pool = GetMercSkinWeightItem(mercSkins, rng, profile);
                            break;
                        case "KillSignature":
                            pool = GetKillSignatureItem(agentClass, rng, profile);
                            break;
                    }

                    // A pick can be null when its pool is empty, in which case the row is skipped.
                    if (pool != null)
                    {
                        item = RewardHelper.CreateRewardItem(pool.Id, reward.GetRandomQuantity(), trackingSource);
                    }
                }
                else 
                {
                    // Non-random rows use their Type directly as the reward id.
                    item = RewardHelper.CreateRewardItem(reward.Type, reward.GetRandomQuantity(), trackingSource);
                }

                if (item != null)
                {
                    content.Add(item);

                    // With autoClaim off, items are only returned, which leaves granting to the
                    // caller.
                    if (autoClaim)
                    {
                        item.Claim(profile.World, profile);
                    }
                }

            }
            return content;
        }

        public CrateWeightedItem GetMercPortraitWeightItem(List<CrateWeightedItem> mercsPool, List<string> ownedMercs, List<string> lockedMercs, GameRandom rng, PlayerProfileComponent profile)
        {
            // Owned mercs are tried first, matched by the second underscore-separated part of each
            // portrait id; locked mercs are only used when no owned entry can be picked.
            var owned = mercsPool.Where(x => ownedMercs.Contains(x.Id.Split('_')[1]));
            var pickedItem = PickRandomWeightedItem(owned.ToList(), rng);

            if (pickedItem == null)
            {
                var locked = mercsPool.Where(x => lockedMercs.Contains(x.Id.Split('_')[1]));
                pickedItem = PickRandomWeightedItem(locked.ToList(), rng);
            }
            // Removing the pick from the caller's list means later rows of the same crate cannot
            // draw that portrait again.
            if (pickedItem != null) mercsPool.RemoveAll(x => x.Id == pickedItem.Id);
            return pickedItem;
        }

        public CrateWeightedItem GetMercSkinWeightItem(List<CrateWeightedItem> skinsPool, GameRandom rng, PlayerProfileComponent profile)
        {
            // The pick is made on a copy, then removed from the caller's list so later rows cannot
            // draw it again.
            var pickedItem = PickRandomWeightedItem(skinsPool.ToList(), rng);
            if (pickedItem != null) skinsPool.RemoveAll(x => x.Id == pickedItem.Id);
            return pickedItem;
        }

        public CrateWeightedItem GetKillSignatureItem(List<CrateWeightedItem> ksPool, GameRandom rng, PlayerProfileComponent profile)
        {
            // Same pick-and-remove scheme as skins, applied to the kill-signature pool.
            var pickedItem = PickRandomWeightedItem(ksPool.ToList(), rng);
            if (pickedItem != null) ksPool.RemoveAll(x => x.Id == pickedItem.Id);
            return pickedItem;
        }

        /* PREVIEW FUNCTIONS */
        //--------------------------------------------------------------------------------
        public object GetPotentialRewardsForCrate(string crateId, int league, PlayerProfileComponent profile, string tableLeagueOverride = null)
        {
            // Null is returned for a missing crate id, or when the specs lookup yields null.
            if (crateId == null)
                return null;

            var crateSpecs = specsCollection[crateId];

            if (crateSpecs == null)
                return null;

            var potientialRewards = new Dictionary<string, object>();

            // GetPreview always returns a dictionary, so the league entry is added even when no
            // rewards table matched.
            potientialRewards = GetPreview(crateSpecs, league, profile, tableLeagueOverride);


            // Add league preview
            if (potientialRewards != null)
            {
                var loc = profile.GetComponent<LeagueComponent>();
                potientialRewards["league"] = loc.GetSmallLeagueObject(league);
            }

            return potientialRewards;
        }

        public Dictionary<string, object> GetPreview(CrateSpecs specs, int league, PlayerProfileComponent profile, string tableLeagueOverride = null)
        {
            var dico = new Dictionary<string, object>();

            // An empty dictionary, without a "rewards" key, means the crate has no table for this
            // league.
            if (specs == null || !specs.TableNamesByLeague.ContainsKey(league))
            {
                return dico; // No table found
            }

            // Get lootable content for currenht league (with same info for now)
            var tableName = specs.TableNamesByLeague[league];
            var table = GetTable<CrateRewards>(tableName);

            var rewardsList = new List<object>();
            // For all reward get info (json preview)
            foreach (var reward in table)
            {
                if (reward.Percentage == 0)
                    continue; // Not a reward

                // Items are built at Min quantity with a PVP crate source only to render display
                // data; nothing is claimed. Random types are shown by their raw Type.
                var item = RewardHelper.CreateRewardItem(reward.Type, reward.Min, new RewardItem.TrackingSource { From = GameTrackingComponent.IncomeSource.PVP_CRATE });
                var redata = item.GetObject(profile.World, profile);

                // Add reward quantity preview
                if (reward.Min != reward.Max)
                {
                    // A range is shown as qtyMin and qtyMax; a fixed amount is shown as count.
                    redata["qtyMin"] = reward.Min;
                    redata["qtyMax"] = reward.Max;
                }
                else
                {
                    redata["count"] = reward.Min;
                }

                // Add probability preview
                redata["percentage"] = reward.Percentage;
                // Any row below 100 percent is flagged as a chance drop.
                redata["random"] = (reward.Percentage < 100);

                rewardsList.Add(redata);
            }
            dico["rewards"] = rewardsList;

            return dico;
        }
        /// <summary>
        /// Returns null instead of throwing when the name is absent.
        /// </summary>
        private Database.Table GetTable(string tableName)
        {
            if (Database.Tables.Keys.Contains(tableName))
                return Database.Tables[tableName];

            return null;
        }

        /// <summary>
        /// Null for an empty or unknown name; otherwise the raw table is converted into the typed
        /// table T.
        /// </summary>
        protected T GetTable<T>(string tableName) where T : TableLoader.TableBase, new()
        {
            if (string.IsNullOrEmpty(tableName))
                return null;
            if (Database.Tables.TryGetValue(tableName, out Database.Table t))
                return TableLoader.LoadTable<T>(t);
            return null;
        }


    }
}

using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;

namespace Game
{
    /// <summary>
    /// The mercs of the meta-game: their specs and the upgrade table of each, and the mercs built
    /// from a player's records.
    /// </summary>
    [Component("Game Specific/MetaGame/Mercs", false)]
    [KeepInHeadlessMode]
    public class MercsComponent : TableComponent
    {
        private string mercsSpecsTableName;
        private MercSpecsCollection mercsSpecs;
        private Dictionary<string, MercUpgradesCollection> upgradesCollections = new Dictionary<string, MercUpgradesCollection>();

        [Choice("Table_Values")]
        public string MercsSpecsTableName
        {
            get { return mercsSpecsTableName; }
            set { NotifySet(ref mercsSpecsTableName, value, "MercsSpecsTableName"); }
        }

        protected override void OnTableRefreshed()
        {
            base.OnTableRefreshed();
            upgradesCollections.Clear();
            mercsSpecs = GetTable<MercSpecsCollection>(MercsSpecsTableName);
            if (mercsSpecs == null)
                return;
            foreach (var specs in mercsSpecs)
            {
                var upgrades = GetTable<MercUpgradesCollection>(specs.UpgradeTableName);
                if (upgrades != null)
                    upgradesCollections[specs.Id] = upgrades;
            }
        }

        public MercSpecs GetMercSpecs(Credential fedId, string mercId)
        {
            return mercsSpecs?[mercId];
        }

        /// <summary>
        /// A new, locked record of a merc the player does not have, carrying its default weapon;
        /// null for an unknown merc.
        /// </summary>
        public Merc.ShortDef GetBaseMerc(string mercId, PlayerProfileComponent profile)
        {
            if (mercsSpecs?[mercId] == null)
                return null;
            var weapon = World.GetMetaGame()?.GetComponent<MercWeaponComponent>()?.GetMercWeaponsSpecs(mercId, profile).FirstOrDefault(x => x.IsDefault == "YES");
            return new Merc.ShortDef(mercId) { Locked = true, EquippedWeapon = weapon?.Id ?? "" };
        }

        /// <summary>
        /// The merc from the player's record (or a locked one when the player has none), with its
        /// upgrade for its xp and the next one; null for an unknown merc.
        /// </summary>
        public Merc GetBuiltMerc(string mercId, PlayerProfileComponent profile)
        {
            var shortDef = profile?.Mercs.FirstOrDefault(x => x.Id == mercId) ?? GetBaseMerc(mercId, profile);
            if (shortDef == null)
                return null;
            var merc = new Merc(shortDef);
            merc.Specs = mercsSpecs[mercId];
            MercUpgradesCollection upgrades;
            if (upgradesCollections.TryGetValue(mercId, out upgrades))
            {
                merc.Upgrade = upgrades.FindByXp(merc.Xp);
                merc.NextUpgrade = upgrades.FindNextByXp(merc.Xp);
            }
            merc.Level = merc.Upgrade != null ? merc.Upgrade.Level : 0;
            merc.Currency = World.GetMetaGame()?.GetComponent<CurrenciesComponent>()?.Currencies?[merc.Specs.PortraitId];
            return merc;
        }

        /// <summary>
        /// A merc as the UI shows it in a detail view; null for an unknown merc.
        /// </summary>
        public Dictionary<string, object> GetMercDetailObject(string mercId, PlayerProfileComponent profile)
        {
            var merc = GetBuiltMerc(mercId, profile);
            if (merc == null)
                return null;
            return new Dictionary<string, object>
            {
                { "id", merc.Id },
                { "locId", merc.Specs.LocId },
                { "img", merc.Specs.Menu2DModel },
                { "level", merc.Level },
                { "xp", merc.Xp },
                { "xpProgression", merc.XpProgression },
                { "locked", merc.Locked && !merc.IsInTrial },
                { "weapon", merc.WeaponId },
            };
        }
    }
}

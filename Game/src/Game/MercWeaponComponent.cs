using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;
using Ixtarex.OnlinePlatform;

namespace Game
{
    /// <summary>
    /// One weapon a merc can use.
    /// </summary>
    public class MercWeaponSpecs : GenericElement<string>
    {
        public string Id { get; set; }
        public string Merc { get; set; }

        /// <summary>
        /// The base weapon the merc weapon is made from.
        /// </summary>
        public string VanillaWeapon { get; set; }

        /// <summary>
        /// "YES" for the weapon a merc gets first.
        /// </summary>
        public string IsDefault { get; set; }
    }

    public class MercWeaponSpecsCollection : CaseInsensitiveTable<MercWeaponSpecs>
    {
    }

    /// <summary>
    /// The weapons of the mercs.
    /// </summary>
    [Component("Game Specific/MetaGame/Merc Weapons", false)]
    [KeepInHeadlessMode]
    public class MercWeaponComponent : TableComponent
    {
        private string mercWeaponsTableName;
        private MercWeaponSpecsCollection weaponsSpecs;

        [Choice("Table_Values")]
        public string MercWeaponsTableName
        {
            get { return mercWeaponsTableName; }
            set { NotifySet(ref mercWeaponsTableName, value, "MercWeaponsTableName"); }
        }

        protected override void OnTableRefreshed()
        {
            base.OnTableRefreshed();
            weaponsSpecs = GetTable<MercWeaponSpecsCollection>(MercWeaponsTableName);
        }

        /// <summary>
        /// The weapons of one merc, in table order.
        /// </summary>
        public List<MercWeaponSpecs> GetMercWeaponsSpecs(string mercId, PlayerProfileComponent profile)
        {
            if (weaponsSpecs == null)
                return new List<MercWeaponSpecs>();
            return weaponsSpecs.Where(x => x.Merc == mercId).ToList();
        }

        /// <summary>
        /// One weapon of a merc; null when the merc has no weapon of that id.
        /// </summary>
        public MercWeaponSpecs GetMercWeaponSpecs(string mercId, string weaponId, PlayerProfileComponent profile)
        {
            var specs = weaponsSpecs?[weaponId];
            return specs != null && specs.Merc == mercId ? specs : null;
        }

        /// <summary>
        /// A merc weapon by its id, for the player of that FedId; null for an unknown id.
        /// </summary>
        public MercWeaponSpecs GetMercWeaponSpecs(string weaponId, Credential fedId)
        {
            return weaponsSpecs?[weaponId];
        }
    }
}

using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;

namespace Game
{
    /// <summary>
    /// One merc row of the mercs table.
    /// </summary>
    public class MercSpecs : GenericElement<string>
    {
        public string Id { get; set; }
        [ColumnName("NameTag")]
        public string LocId { get; set; }
        public string Menu2DModel { get; set; }

        [ColumnName("LevelUpTable")]
        public string UpgradeTableName { get; set; }

        /// <summary>
        /// The currency id of the merc's portraits.
        /// </summary>
        [ColumnName("Portrait")]
        public string PortraitId { get; set; }
    }

    public class MercSpecsCollection : CaseInsensitiveTable<MercSpecs>
    {
    }
}

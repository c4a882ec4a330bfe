using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// The crates of the meta-game.
    /// </summary>
    [Component("Game Specific/MetaGame/Crates", false)]
    [KeepInHeadlessMode]
    public class CratesInventoryComponent : TableComponent
    {
        private string cratesSpecsTableName;
        private CratesSpecsCollection cratesSpecs;

        [Choice("Table_Values")]
        public string CratesSpecsTableName
        {
            get { return cratesSpecsTableName; }
            set { NotifySet(ref cratesSpecsTableName, value, "CratesSpecsTableName"); }
        }

        protected override void OnTableRefreshed()
        {
            base.OnTableRefreshed();
            cratesSpecs = GetTable<CratesSpecsCollection>(CratesSpecsTableName);
        }

        /// <summary>
        /// The specs of a crate; null for an unknown crate.
        /// </summary>
        public CrateSpecs GetSpecsByCrateId(string crateId, PlayerProfileComponent profile)
        {
            return cratesSpecs?[crateId];
        }
    }
}

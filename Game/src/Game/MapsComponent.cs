using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// The maps table of the meta-game: the level each map loads.
    /// </summary>
    [Component("Game Specific/MetaGame/Maps", false)]
    [KeepInHeadlessMode]
    public class MapsComponent : TableComponent
    {
        private string mapsTableName;

        [Choice("Table_Values")]
        public string MapsTableName
        {
            get { return mapsTableName; }
            set { NotifySet(ref mapsTableName, value, "MapsTableName"); }
        }

        public MapsCollection Maps { get; private set; }

        protected override void OnTableRefreshed()
        {
            base.OnTableRefreshed();
            Maps = GetTable<MapsCollection>(MapsTableName);
        }

        /// <summary>
        /// The map of that id; null for an unknown one.
        /// </summary>
        public Map GetMap(string mapId)
        {
            return Maps?[mapId];
        }
    }
}

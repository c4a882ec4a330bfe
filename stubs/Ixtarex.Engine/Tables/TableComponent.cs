// Stand-in for the Ixtarex engine's table components (not the engine's source): a component that
// reads the game's Database. Its tables are read when it is created and again on RefreshTable;
// each time, OnTableRefreshed tells the component.
namespace Ixtarex.Engine
{
    public class TableComponent : Component
    {
        public Database Database { get { return Database.Current; } }

        /// <summary>The typed collection of a table, or null when the name is empty or unknown.</summary>
        public T GetTable<T>(string tableName) where T : TableLoader.TableBase, new()
        {
            return Database?.GetTable<T>(tableName);
        }

        public void RefreshTable()
        {
            OnTableRefreshed();
        }

        protected virtual void OnTableRefreshed()
        {
        }

        protected override void OnCreate()
        {
            base.OnCreate();
            RefreshTable();
        }
    }

    /// <summary>A table component whose table names are set as its properties.</summary>
    public partial class PropertyTableComponent : TableComponent
    {
    }
}

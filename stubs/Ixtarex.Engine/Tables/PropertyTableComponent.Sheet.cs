// Stand-in for the Ixtarex engine's property table component (not the engine's source): the
// component reads one sheet of the game's Database at a time, the one named by Table.
namespace Ixtarex.Engine
{
    public partial class PropertyTableComponent
    {
        private string tableName;

        /// <summary>The sheet currently read; null when no sheet of that name exists.</summary>
        protected Database.Table table;

        /// <summary>The name of the sheet to read; setting it loads that sheet into table.</summary>
        public string Table
        {
            get { return tableName; }
            set
            {
                tableName = value;
                table = null;
                if (!string.IsNullOrEmpty(value))
                    Database?.Tables.TryGetValue(value, out table);
            }
        }
    }
}

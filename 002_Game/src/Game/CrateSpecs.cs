using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;

namespace Game
{
    /// <summary>
    /// One crate row of the crates table.
    /// </summary>
    public class CrateSpecs : GenericElement<string>
    {
        public string Id { get; set; }

        /// <summary>
        /// The table of the rewards the crate's opening show displays.
        /// </summary>
        [ColumnName("Carousel")]
        public string CarouselTableName { get; set; }
    }

    public class CratesSpecsCollection : CaseInsensitiveTable<CrateSpecs>
    {
    }
}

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

        /// <summary>
        /// The crate's row in the crate rarities table.
        /// </summary>
        public string Rarity { get; set; }

        /// <summary>
        /// The reward table (Item, Min, Max) the crate's content is drawn from.
        /// </summary>
        [ColumnName("Rewards")]
        public string RewardsTableName { get; set; }
    }

    public class CratesSpecsCollection : CaseInsensitiveTable<CrateSpecs>
    {
    }
}

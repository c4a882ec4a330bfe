/*
 * Row of a crate table holding the crate id, a timer and a stack cap, which defaults to 2.
 */
namespace Game
{
    using Ixtarex.Engine;

    public class CrateFreeData
    {
        [ColumnName("Table")]
        public string CrateId { get; set; }

        public int Timer { get; set; }

        [ColumnName("MaximumStackable")]
        public int Max { get; set; } = 2;
    }
}

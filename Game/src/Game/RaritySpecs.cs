using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;

namespace Game
{
    /// <summary>
    /// One rarity (Common, Rare...), in the order of the rarity table, lowest first.
    /// </summary>
    public class RaritySpecs : GenericElement<string>
    {
        [ColumnName("Rarity")]
        public string Id { get; set; }
        public string Color { get; set; }
    }
}

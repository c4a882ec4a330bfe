/*
 * Table row describing a crate rarity, keyed by the "Index" column, with its rarity and colour,
 * stored in a case-insensitive table.
 */
using System;
using Ixtarex.Engine.TableLoader;

namespace Game
{
    public class CratesRarity : GenericElement<string>
    {
        [Ixtarex.Engine.ColumnName("Index")]
        public string Id { get; set; }       
        public string Rarity { get; set; }
        public string Color { get; set; }
    }

    public class CratesRarityCollection : CaseInsensitiveTable<CratesRarity>
    {
    }
}

/*
 * Defines the row types and tables for black market data that the engine's table loader fills,
 * with each ColumnName mapping a property to a column. Leagues, cost data and slot contents are
 * kept in case-insensitive tables keyed by string. Slot weights arrive as a wide table: each
 * column other than Slots is a type name and holds an integer weight. The cost multiplier
 * collection tracks the element with the largest Multiplier while elements are being added.
 */
namespace Game
{
    using System.Collections.Generic;
    using System.Linq;
    using Ixtarex.Engine;
    using static Ixtarex.Engine.Database;
    using Ixtarex.Engine.TableLoader;

    public class BlackMarketLeague : GenericElement<string>
    {
        [ColumnName("League")]
        public string Id { get; set; }

        [ColumnName("ItemsGenerationTable")]
        public string TableName { get; set; }

        [ColumnName("MercsPortraitsList")]
        public string PortraitsListTableName { get; set; }
    }

    /// <summary>
    /// A store of <see cref="BlackMarketLeague"/> elements.
    /// </summary>
    public class BlackMarketLeagues : CaseInsensitiveTable<BlackMarketLeague>
    {
    }

    public class BlackMarketCostData : GenericElement<string>
    {
        [ColumnName("Index")]
        public string Id { get; set; }
        
        public string Rarity { get; set; }

        public int Cost { get; set; }

        public int AmountPurchasable { get; set; }

        [ColumnName("CostEscalation")]
        public string CostEscalationTableName { get; set; }

        public int Fatigue { get; set; }
    }

    /// <summary>
    /// A store of <see cref="BlackMarketCostData"/> elements.
    /// </summary>
    public class BlackMarketCostDataCollection : CaseInsensitiveTable<BlackMarketCostData>
    {
        public BlackMarketCostData GetByRarity(string rarity)
        {
            // This is a linear scan that compares with a case-sensitive ==, and it returns null
            // when no row has the given rarity.
            return this.Table.Values.FirstOrDefault(x => x.Rarity == rarity);
        }
    }

    public class BlackMarketSlotContent : GenericElement<string>
    {
        [ColumnName("Slots")]
        public string Id { get; set; }

        /// <summary>
        /// The dictionary maps a type name, taken from a column header, to its weight, and it is
        /// created empty in the constructor.
        /// </summary>
        public Dictionary<string, int> weightPerType;
        public Dictionary<string, int> WeightPerType { get { return this.weightPerType; } }

        public int GetWeight(string type)
        {
            // The dictionary indexer throws KeyNotFoundException for a type that was never set.
            return this.weightPerType[type];
        }

        public void SetWeight(string type, int weight)
        {
            // Setting a type again overwrites its earlier weight.
            this.weightPerType[type] = weight;
        }

        public BlackMarketSlotContent()
        {
            this.weightPerType = new Dictionary<string, int>();
        }
    }

    /// <summary>
    /// A store of <see cref="BlackMarketSlotContent"/> elements.
    /// </summary>
    public class BlackMarketSlotContentsCollection : CaseInsensitiveTable<BlackMarketSlotContent>
    {
        /// <summary>
        /// The slot entries must already be in this table, because the method only updates weights
        /// on entries it finds by slot id and never creates new ones.
        /// </summary>
        public void FillWithDataTable(Table table)
        {
            int slotIndex = table.GetFieldIndex("Slots");
            foreach(var Row in table.Rows)
            {
                string slotId = Row[slotIndex].ToString();
                foreach(var field in table.Fields)
                {
                    int index = table.GetFieldIndex(field);
                    // Empty cells and the Slots id column itself are skipped, so only weight
                    // columns reach the parse.
                    if (Row[index] == null || field == "Slots") continue;
                    // The cell is parsed with the invariant culture, so "12" gives 12 on any
                    // machine, and a value that is not an integer throws a FormatException.
                    int weight = int.Parse(Row[index].ToString(), System.Globalization.CultureInfo.InvariantCulture);
                    var content = this.Table[slotId];
                    if (content != null)
                    {
                        content.SetWeight(field, weight);
                    }
                }
            }
        }
    }

    public class BlackMarketCostMultiplier : GenericElement<int>
    {
        [ColumnName("ID")]
        public int Id { get; set; }

        public int Multiplier { get; set; }
    }

    /// <summary>
    /// A store of <see cref="BlackMarketCostMultiplier"/> elements.
    /// </summary>
    public class BlackMarketCostMultiplierCollection : GenericTable<int, BlackMarketCostMultiplier>
    {
        BlackMarketCostMultiplier max;

        public override void AddElement(object element)
        {
            base.AddElement(element);
            var castElement = element as BlackMarketCostMultiplier;
            // For example, adding multipliers 2, 5 and 3 leaves max at 5. A later element with the
            // same value does not replace the current max, because the comparison is strict.
            if(max == null || castElement.Multiplier > max.Multiplier)
                max = castElement;
        }

        public override void Clear()
        {
            base.Clear();
            // Resetting max keeps it from pointing at an element that is no longer in the table.
            max = null;
        }
    }
}

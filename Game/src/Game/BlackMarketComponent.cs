/*
 * Loads black market slot contents per league from a database table. The base loader first creates
 * one BlackMarketForceContent per row, keyed by its League column. A second pass then reads the
 * numbered slot columns into each entry's Slots dictionary. Columns are probed as Content.Slot1,
 * Content.Slot2 and so on until one is missing, and each slot may also carry a special offer
 * currency, amount and price.
 */
using System.Collections.Generic;
using System.Globalization;
using Ixtarex.Util;
using Ixtarex.Engine;
using Ixtarex.Engine.Math;
using Ixtarex.Engine.TableLoader;
using Ixtarex.OnlinePlatform;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Game
{
    public class BlackMarketForceContent : GenericElement<string>
    {
        [ColumnName("League")]
        public string Id { get; set; }

        public int League { get; set; }

        public class Slot
        {
            public string Content { get; set; }

            public string Currency { get; set; }
            public int Amount { get; set; }
            public int Price { get; set; }

            /// <summary>
            /// A slot counts as a special offer only when a currency is set; an amount and price
            /// alone do not make one.
            /// </summary>
            public bool IsSpecialOffer => !string.IsNullOrEmpty(Currency);
        }

        public Dictionary<int, Slot> Slots = new Dictionary<int, Slot>();
    };

    public class BlackMarketForceContentCollection : CaseInsensitiveTable<BlackMarketForceContent>
    {
        protected override void FillDataWithTableImpl(Ixtarex.Engine.Database.Table table)
        {
            base.FillDataWithTableImpl(table);
            var idx = table.GetFieldIndex("League");

            foreach (var row in table.Rows)
            {
                var id = row[idx].ToString();
                // Relies on the base pass having already added an entry for this id.
                var content = Table[id];

                // The loop stops at the first missing column, so with Content.Slot1 and
                // Content.Slot3 but no Content.Slot2, only slot 1 is read.
                for (int k = 1; ; ++k)
                {
                    var fieldIndex = table.GetFieldIndex("Content.Slot" + k);
                    if (fieldIndex < 0)
                    {
                        break;
                    }

                    var val = row[fieldIndex];
                    // A null cell adds no entry for that slot number, so Slots can have gaps.
                    if (val != null)
                    {
                        var val_content = this[k.ToString()];

                        var slot = new BlackMarketForceContent.Slot();
                        slot.Content = val.ToString();
                        content.Slots[k] = slot;


                        fieldIndex = 0;

                        fieldIndex = table.GetFieldIndex("SpecialOffer_Currency.Slot" + k);
                        if (fieldIndex >= 0)
                        {
                            slot.Currency = row[fieldIndex]?.ToString();
                        }

                        fieldIndex = table.GetFieldIndex("SpecialOffer_Amount.Slot" + k);
                        if (fieldIndex >= 0)
                        {
                            // When this column exists, the cell must hold an integer, because
                            // int.Parse throws on null or non-numeric text.
                            slot.Amount = int.Parse(row[fieldIndex]?.ToString(), CultureInfo.InvariantCulture);
                        }

                        fieldIndex = table.GetFieldIndex("SpecialOffer_Price.Slot" + k);
                        if (fieldIndex >= 0)
                        {
                            slot.Price = int.Parse(row[fieldIndex]?.ToString(), CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
        }
    }
}

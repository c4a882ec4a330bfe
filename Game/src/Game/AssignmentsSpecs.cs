/*
 * Loads assignment specs from a database table into a case-insensitive table keyed by string. For
 * each row it also collects per-tier reward table names from numbered "TableReward.N" columns.
 * These names are stored in each spec's RewardsTableNames, and GetRewardTable reads them back by
 * tier.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ixtarex.Engine;

using Ixtarex.Engine.TableLoader;
using static Ixtarex.Engine.Database;
using Ixtarex.Util;

namespace Game
{
	public class AssignmentsSpecs : CompletionSpecs
	{
        public string Group { get; set; }

        [ColumnName("Weight")]
        public float Weight { get; set; }

        /// <summary>
        /// Keys are the numeric suffixes of the reward columns (1, 2, ...). Values are the raw cell
        /// text.
        /// </summary>
        public Dictionary<int, string> RewardsTableNames = new Dictionary<int, string>();

        public string GetRewardTable(int tiers)
        {
            // If no entry matches, FirstOrDefault returns a default pair, so an unknown tier
            // yields null rather than throwing.
            return RewardsTableNames.FirstOrDefault(x => x.Key == tiers).Value;
        }

        public AssignmentsSpecs()
        {
        }
	}

    public class AssignmentsSpecsCollection : CaseInsensitiveTable<AssignmentsSpecs>
    {
        public List<CompletionSpecs> ToCompletionSpecsList()
        {
            return Table.Values.ToList<CompletionSpecs>();
        }

        /// <summary>
        /// Counts distinct Group values using case-sensitive string comparison. A null group counts
        /// as one group.
        /// </summary>
        public int GroupsCount()
        {
            List<string> groupsDiscovered = new List<string>();
            Table.ForEach(
                delegate(KeyValuePair<string, AssignmentsSpecs> x)
                {
                    if(!groupsDiscovered.Contains(x.Value.Group))
                    {
                        groupsDiscovered.Add(x.Value.Group);
                    }
                });

            return groupsDiscovered.Count;
        }

        protected override void FillDataWithTableImpl(Ixtarex.Engine.Database.Table table)
        {
            // The base load must run first, because Table[id] below expects each row's spec to
            // exist already.
            base.FillDataWithTableImpl(table);

            int fieldIndex = table.GetFieldIndex("Id");

            foreach (object[] row in table.Rows)
            {
                var id = row[fieldIndex].ToString();
                var columnValue = Table[id];

                // Scans TableReward.1, TableReward.2 and so on until a column is missing. For
                // example, if .1 and .2 exist but .3 does not, the scan stops at i = 3, so any
                // later column after a gap is never read.
                for (int i = 1; true; ++i)
                {
                    int index = table.GetFieldIndex("TableReward." + i);
                    if (index < 0)
                    {
                        break;
                    }

                    // A null cell leaves that tier unset, so GetRewardTable returns null for it.
                    if (row[index] != null)
                    {
                        var splittedValues = row[index].ToString();
                        columnValue.RewardsTableNames[i] = splittedValues;
                    }
                }
            }
        }
    }
}

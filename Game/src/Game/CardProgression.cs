/*
 * Defines upgrade rows keyed by level, each with an xp threshold, a soft currency cost and stat
 * strings. It also defines a table that finds rows by level or by xp. FillWithDataTable copies the
 * Stat.<key> columns of a raw table into rows the collection already holds, matched by their Level
 * column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using static Ixtarex.Engine.Database;
using Ixtarex.Engine.TableLoader;

namespace Game
{
	public class CardUpgrade : GenericElement<int>
	{
		public int Id => Level;
		public int Level { get; set; }
		public int XPRequired { get; set; }
		
		[ColumnName("SoftCurrencyRequired")]
		public int Cost { get; set; }
		
		private Dictionary <string, string> stats;
		public Dictionary <string, string> Stats => stats;

		public void AddStat(string index, string value)
		{
			stats[index] = value;
		}
		
		/// <summary>
		/// A missing stat reads as an empty string, not null.
		/// </summary>
		public string GetStat(string index)
		{			
			if (stats.ContainsKey(index))
				return stats[index];
			return "";
		}

		public CardUpgrade()
		{
			stats = new Dictionary <string, string>();
		}
	}
	
	public class CardsUpgradesCollection : GenericTable<int, CardUpgrade>
	{
		public CardUpgrade Find(int level)
		{
			if (base.Table.Keys.Contains(level))
				return base.Table[level];
			return null;
		}
		
		/// <summary>
		/// Picks the row with the highest XPRequired that is not above xp. Thresholds 0, 100 and
		/// 250 with xp 150 give the 100 row. Below every threshold it returns null.
		/// </summary>
		public CardUpgrade FindByXp(int xp)
		{
			int minXp = -1;
			int selectedKey = -1;
			foreach(var key in base.Table.Keys)
			{
				if (base.Table[key].XPRequired <= xp && base.Table[key].XPRequired > minXp)
				{
					minXp = base.Table[key].XPRequired;
					selectedKey = key;
				}
			}

			if (selectedKey >= 0)
			{
				return base.Table[selectedKey];
			}
			
			return null;
		}
		
		/// <summary>
		/// Picks the row with the lowest XPRequired strictly above xp. With the same thresholds, xp
		/// 150 gives the 250 row. At or past the top threshold it returns null.
		/// </summary>
		public CardUpgrade FindNextByXp(int xp)
		{
			int minXp = Int32.MaxValue;
			int selectedKey = -1;
			foreach(var key in base.Table.Keys)
			{
				if (base.Table[key].XPRequired > xp && base.Table[key].XPRequired < minXp)
				{
					minXp = base.Table[key].XPRequired;
					selectedKey = key;
				}
			}

			if (selectedKey >= 0)
			{
				return base.Table[selectedKey];
			}
			
			return null;
		}

		/// <summary>
		/// Largest level key, or 0 for an empty table.
		/// </summary>
		public int GetMaxLevel()
		{
			int max = 0;
			foreach(var key in base.Table.Keys)
			{
				if (key > max)
					max = key;
			}

			return max;
		}
		
		/// <summary>
		/// True when the stat changes between level 1 and the top level. The stat must exist in
		/// both rows.
		/// </summary>
		public bool IsStatShowable(string statName)
		{
			string lvl1 = Table[1].Stats[statName];
			string lvlMax = Table[GetMaxLevel()].Stats[statName];

			return lvl1 != lvlMax;
		}
		
		
		public void FillWithDataTable(Table table)
		{
			foreach (object[] row in table.Rows)
 			{
				foreach(var fields in table.Fields)
				{					
					var splitFields = fields.Split('.');
					if (splitFields.Length >= 2 && splitFields[0] == "Stat")
					{
						var index = table.GetFieldIndex(fields);
						if (row[index] == null)
							continue;

						int statId = 0;
						System.Int32.TryParse(splitFields[1], System.Globalization.NumberStyles.Integer, 
							System.Globalization.CultureInfo.InvariantCulture, out statId);
						int upgradeLevel = Int32.Parse(row[table.GetFieldIndex("Level")].ToString(), 
							System.Globalization.CultureInfo.InvariantCulture);
						// The stat key is the text after the first dot, so Stat.5 stores under 5.
						// Empty cells add nothing.
						string statValue = row[index].ToString();
						if (!string.IsNullOrEmpty(statValue))
							base.Table[upgradeLevel].AddStat(splitFields[1], statValue);
					}
				}
			}
		}
	}
}

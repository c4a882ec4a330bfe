/*
 * Row type for the card specs table. ColumnName maps table columns to properties, and a separate
 * int-keyed map holds the stat values as strings.
 */
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using static Ixtarex.Engine.Database;
using Ixtarex.Engine.TableLoader;

namespace Game
{
	public class CardDataSpecs :  GenericElement<string>
	{
		public string Id { get; set; }
		[ColumnName("NameTag")]
		public string LocId { get; set; }
		public string Image { get; set; }
		public string InGameImage { get; set; }
		public int Rarity { get; set; }
		public int League { get; set; }
		
		[ColumnName("LevelUpTable")]
		public string UpgradeTableName { get; set; }
		
		[ColumnName("Type")]
		public string Category { get; set; }
		
		public int CostToCast { get; set; }
		public float Cooldown { get; set; }
		public int CardTeamMax { get; set;}
		public int CardGlobalMax { get; set;}
		public string Template {get; set;}
		
		[ColumnName("DescriptionTag")]
		public string DescLocId { get; set; }
		
		private Dictionary<int, string> stats;
		public Dictionary<int, string> Stats { get => stats; set => stats = value; }

		/// <summary>
		/// Returns null when the id is absent, because TryGetValue leaves the default value.
		/// </summary>
		public string GetStat(int id)
		{
			stats.TryGetValue(id, out var value);
			return value;
		}

		/// <summary>
		/// Adds the id, or overwrites its existing value.
		/// </summary>
		public void SetStat(int id, string value)
		{
			if (!stats.Keys.Contains(id))
			{
				stats.Add(id, value);
			}
			else
			{
				stats[id] = value;
			}
		}

		/// <summary>
		/// Creates the map up front, so GetStat and SetStat work before Stats is ever assigned.
		/// </summary>
		public CardDataSpecs()
		{
			stats = new Dictionary<int, string>();
		}
		
	}
}

/*
 * Row of the stat definitions table. IsLocNeeded is true only when the LocNeeded column is exactly
 * YES, case-sensitive.
 */
using Ixtarex.Engine;
using static Ixtarex.Engine.Database;
using Ixtarex.Engine.TableLoader;

namespace Game
{
	public class CardStatData :  GenericElement<string>
	{
		[ColumnName("StatName")]
		public string Id { get; set; }
		[ColumnName("LocNeeded")]
		public string LocNeededStr { get; set; }
		public bool IsLocNeeded { get => LocNeededStr == "YES"; }
		[ColumnName("LocTag")]
		public string LocId { get; set; }
	}
}

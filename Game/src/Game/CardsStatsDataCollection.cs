/*
 * Table of stat definition rows with case-insensitive keys.
 */
using Ixtarex.Engine.TableLoader;

namespace Game
{
	public class CardsStatsDataCollection : CaseInsensitiveTable<CardStatData>
	{
		
	}
}

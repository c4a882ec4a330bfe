/*
 * Display entry for one card stat: its type, localization ids, value text, and an image path that
 * defaults to a currency icon.
 */
using static Ixtarex.Engine.Database;
using Ixtarex.Engine.TableLoader;

namespace Game
{
	public class CardStat
	{
		public string type { get; set; }
		public string locId { get; set; }
		public string descLocId { get; set; }
		public string value { get; set; }
		public string img { get; set; } = "Menus/assets/png/currency/HardCurrency.png"; //default value
		
	}
}

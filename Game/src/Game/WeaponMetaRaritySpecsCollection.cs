/*
 * Keeps rarity specs in a case-insensitive table and finds the rarity one step below a given one
 * by its key position.
 */
namespace Game
{
	using System.Linq;
	using Ixtarex.Engine;
	using static Ixtarex.Engine.Database;
	using Ixtarex.Engine.TableLoader;
	using Ixtarex.Util;

	public class WeaponMetaRaritySpecsCollection : CaseInsensitiveTable<RaritySpecs>
	{
		
		/// Returns the rarity item below the current one
		public RaritySpecs GetLowerRarity(string rarity)
		{
			int index = this.Table.Keys.IndexOf(rarity);
			// An index of zero or less falls back to the first entry, so the lowest rarity returns
			// itself.
			if (index > 0)
			{
				index = index - 1;
			}
			else
			{
				index = 0;
			}
			return this.Table.ElementAt(index).Value;
		}
	}
}

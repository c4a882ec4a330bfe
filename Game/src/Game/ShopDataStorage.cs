/*
 * Maps shop tab rows from the Name and LocTag columns into ShopDataTab entries kept in a list
 * table.
 */
namespace Game
{
using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;

public class ShopDataTab
{
	[ColumnName("Name")]
	public string Id {get; set; }

	[ColumnName("LocTag")]
	public string LocId {get; set; }
}

// A store of <see cref="ShopDataTab"/> elements.
public class ShopDataTabsCollection : GenericListTable<ShopDataTab>
{
}

}

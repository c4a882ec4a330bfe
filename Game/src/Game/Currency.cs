using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;

namespace Game
{
    public enum CurrencyType
    {
        Soft,
        Hard,
        Lottery,
    }

    /// <summary>
    /// One currency row: soft and hard currency, a merc's portraits, lottery tickets...
    /// </summary>
    public class Currency : GenericElement<string>
    {
        public string Id { get; set; }
        public CurrencyType Category { get; set; }
        public string SubCategory { get; set; }
        public string Rarity { get; set; }
        public string Image { get; set; }
        public string ImageVect { get; set; }
    }

    public class CurrenciesCollection : CaseInsensitiveTable<Currency>
    {
    }
}

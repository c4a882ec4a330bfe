/*
 * Currency whose Category is always Lottery. The typed constructor sets both SubCategory and Id
 * from the given type.
 */
namespace Game
{
    public class LotteryCurrency: Currency
    {
        public LotteryCurrency()
        {
            Category = CurrencyType.Lottery;
        }
        public LotteryCurrency(string type)
        {
            Category = CurrencyType.Lottery;
            SubCategory = type;
            Id = SubCategory;
        }
    }
}

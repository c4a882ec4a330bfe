using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;

namespace Game
{
    /// <summary>
    /// The currencies table of the meta-game.
    /// </summary>
    [Component("Game Specific/MetaGame/Currencies", false)]
    [KeepInHeadlessMode]
    public class CurrenciesComponent : TableComponent
    {
        private string currenciesTableName;

        [Choice("Table_Values")]
        public string CurrenciesTableName
        {
            get { return currenciesTableName; }
            set { NotifySet(ref currenciesTableName, value, "CurrenciesTableName"); }
        }

        public CurrenciesCollection Currencies { get; private set; }

        protected override void OnTableRefreshed()
        {
            base.OnTableRefreshed();
            Currencies = GetTable<CurrenciesCollection>(CurrenciesTableName);
        }

        /// <summary>
        /// The image of a currency; null for an unknown currency.
        /// </summary>
        public string GetImagePath(Credential fedId, string currencyId)
        {
            return Currencies?[currencyId]?.Image;
        }
    }
}

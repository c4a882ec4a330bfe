using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Soft currency won: its id is the currency's ("SoftCurrency").
    /// </summary>
    class SoftCurrencyReward : DatabaseReward
    {
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, World world, PlayerProfileComponent profile = null)
        {
            return new SoftCurrencyRewardItem(GetRandomQuantity(), this, source);
        }
    }

    /// <summary>
    /// Hard currency won: its id is the currency's ("HardCurrency").
    /// </summary>
    class HardCurrencyReward : DatabaseReward
    {
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, World world, PlayerProfileComponent profile = null)
        {
            return new HardCurrencyRewardItem(GetRandomQuantity(), this, source);
        }
    }

    /// <summary>
    /// Adds the quantity to the player's soft currency.
    /// </summary>
    class SoftCurrencyRewardItem : RewardItem
    {
        public SoftCurrencyRewardItem(int quantity, DatabaseReward reward, TrackingSource source) : base(quantity, reward, source) { }

        public override void Claim(World world, PlayerProfileComponent profile)
        {
            base.Claim(world, profile);
            profile.SoftCurrency += Quantity;
        }

        public override string GetImage(World world, PlayerProfileComponent profile = null)
        {
            return world.GetMetaGame()?.GetComponent<CurrenciesComponent>()?.Currencies?[Id]?.Image ?? "";
        }
    }

    /// <summary>
    /// Adds the quantity to the player's hard currency.
    /// </summary>
    class HardCurrencyRewardItem : RewardItem
    {
        public HardCurrencyRewardItem(int quantity, DatabaseReward reward, TrackingSource source) : base(quantity, reward, source) { }

        public override void Claim(World world, PlayerProfileComponent profile)
        {
            base.Claim(world, profile);
            profile.HardCurrency += Quantity;
        }

        public override string GetImage(World world, PlayerProfileComponent profile = null)
        {
            return world.GetMetaGame()?.GetComponent<CurrenciesComponent>()?.Currencies?[Id]?.Image ?? "";
        }
    }
}

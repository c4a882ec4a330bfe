/*
 * Reward that creates a soft-currency reset item from GetRandomQuantity, itself and the tracking
 * source; world and profile are unused.
 */
namespace Game
{
    /// <summary>
    /// Use to reset soft currency
    /// </summary>
    class ResetSoftCurrency : DatabaseReward
    {
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, Ixtarex.Engine.World world, PlayerProfileComponent profile = null) {
            return new ResetSoftCurrencyRewardItem(GetRandomQuantity(), this, source);
        }
    }
}

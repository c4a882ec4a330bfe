/*
 * Reward that creates a hard-currency reset item from GetRandomQuantity, itself and the tracking
 * source; world and profile are unused.
 */
namespace Game
{
    /// <summary>
    /// Use to reset hard currency
    /// </summary>
    class ResetHardCurrencyReward : DatabaseReward
    {
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, Ixtarex.Engine.World world, PlayerProfileComponent profile = null) {
            return new ResetHardCurrencyRewardItem(GetRandomQuantity(), this, source);
        }
    }
}

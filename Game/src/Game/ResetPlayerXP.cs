/*
 * Reward that creates a player XP reset item from GetRandomQuantity, itself and the tracking
 * source; world and profile are unused.
 */
namespace Game
{
    /// <summary>
    /// Use to reset player XP
    /// </summary>
    class ResetPlayerXP : DatabaseReward
    {
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, Ixtarex.Engine.World world, PlayerProfileComponent profile = null) {
            return new ResetPlayerXPRewardItem(GetRandomQuantity(), this, source);
        }
    }
}

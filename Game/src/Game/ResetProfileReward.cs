namespace Game
{
    /// <summary>
    /// Use to reset profile to defaults
    /// </summary>
    class ResetProfileReward : DatabaseReward
    {
        /// <summary>
        /// Quantity is not used; the item resets the whole profile.
        /// </summary>
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, Ixtarex.Engine.World world, PlayerProfileComponent profile = null) {
            return new ResetProfileRewardItem(this, source);
        }
    }
}

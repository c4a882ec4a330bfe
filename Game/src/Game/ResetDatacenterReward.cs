namespace Game
{
    /// <summary>
    /// Use to fully reset datacenter
    /// </summary>
    class ResetDatacenterReward : DatabaseReward
    {
        /// <summary>
        /// Quantity is not used; the item resets the datacenter.
        /// </summary>
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, Ixtarex.Engine.World world, PlayerProfileComponent profile = null) {
            return new ResetDatacenterRewardItem(this, source);
        }
    }
}

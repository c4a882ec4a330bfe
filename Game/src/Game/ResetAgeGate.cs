namespace Game
{
    /// <summary>
    /// Use to reset the age gate check
    /// </summary>
    class ResetAgeGate : DatabaseReward
    {
        /// <summary>
        /// Passes a random quantity to the reset item.
        /// </summary>
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, Ixtarex.Engine.World world, PlayerProfileComponent profile = null) {
            return new ResetAgeGateRewardItem(GetRandomQuantity(), this, source);
        }
    }
}

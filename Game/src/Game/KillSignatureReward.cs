namespace Game
{
    /// <summary>
    /// A kill-signature reward: Subtype is the kind (Avatar, Sound, Background), Subtype2 the item.
    /// </summary>
    class KillSignatureReward : DatabaseReward
    {
        public override RewardItem CreateRandomReward(RewardItem.TrackingSource source, Ixtarex.Engine.World world, PlayerProfileComponent profile = null)
        {
            return new KillSignatureRewardItem(GetRandomQuantity(), this, source);
        }
    }
}

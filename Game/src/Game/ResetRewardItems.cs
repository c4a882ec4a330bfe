namespace Game
{
    /// <summary>
    /// Sets the age the player gave at the age gate to the quantity; 0 asks the gate again.
    /// </summary>
    class ResetAgeGateRewardItem : RewardItem
    {
        public ResetAgeGateRewardItem(int quantity, DatabaseReward reward, TrackingSource source) : base(quantity, reward, source) { }

        public override void Claim(Ixtarex.Engine.World world, PlayerProfileComponent profile)
        {
            base.Claim(world, profile);
            profile.AgeGate = Quantity;
        }
    }

    /// <summary>
    /// Forgets the player's data center, so that one is chosen again.
    /// </summary>
    class ResetDatacenterRewardItem : RewardItem
    {
        public ResetDatacenterRewardItem(DatabaseReward reward, TrackingSource source) : base(1, reward, source) { }

        public override void Claim(Ixtarex.Engine.World world, PlayerProfileComponent profile)
        {
            base.Claim(world, profile);
            profile.Datacenter = null;
        }
    }

    /// <summary>
    /// Sets the hard currency to the quantity.
    /// </summary>
    class ResetHardCurrencyRewardItem : RewardItem
    {
        public ResetHardCurrencyRewardItem(int quantity, DatabaseReward reward, TrackingSource source) : base(quantity, reward, source) { }

        public override void Claim(Ixtarex.Engine.World world, PlayerProfileComponent profile)
        {
            base.Claim(world, profile);
            profile.HardCurrency = Quantity;
        }
    }

    /// <summary>
    /// Sets the player's xp to the quantity.
    /// </summary>
    class ResetPlayerXPRewardItem : RewardItem
    {
        public ResetPlayerXPRewardItem(int quantity, DatabaseReward reward, TrackingSource source) : base(quantity, reward, source) { }

        public override void Claim(Ixtarex.Engine.World world, PlayerProfileComponent profile)
        {
            base.Claim(world, profile);
            profile.PlayerXP = Quantity;
        }
    }

    /// <summary>
    /// Puts the whole profile back to a new player's.
    /// </summary>
    class ResetProfileRewardItem : RewardItem
    {
        public ResetProfileRewardItem(DatabaseReward reward, TrackingSource source) : base(1, reward, source) { }

        public override void Claim(Ixtarex.Engine.World world, PlayerProfileComponent profile)
        {
            base.Claim(world, profile);
            profile.ResetProfile();
        }
    }

    /// <summary>
    /// Sets the soft currency to the quantity.
    /// </summary>
    class ResetSoftCurrencyRewardItem : RewardItem
    {
        public ResetSoftCurrencyRewardItem(int quantity, DatabaseReward reward, TrackingSource source) : base(quantity, reward, source) { }

        public override void Claim(Ixtarex.Engine.World world, PlayerProfileComponent profile)
        {
            base.Claim(world, profile);
            profile.SoftCurrency = Quantity;
        }
    }
}

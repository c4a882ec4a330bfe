using System;
using System.Collections.Generic;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// A reward as a reward table gives it: an item id ("Type_Subtype_Subtype2") and a quantity
    /// range. Each reward type makes its own kind of RewardItem.
    /// </summary>
    public abstract class DatabaseReward
    {
        private static readonly Random random = new Random();

        public string Id { get; set; }
        public string Type { get; set; }
        public string Subtype { get; set; }
        public string Subtype2 { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }

        /// <summary>
        /// A quantity between Min and Max, both included.
        /// </summary>
        public int GetRandomQuantity()
        {
            return random.Next(Min, Max + 1);
        }

        public abstract RewardItem CreateRandomReward(RewardItem.TrackingSource source, World world, PlayerProfileComponent profile = null);

        /// <summary>
        /// The items this reward gives: one item by default.
        /// </summary>
        public virtual List<RewardItem> CreateRandomRewards(RewardItem.TrackingSource source, World world, PlayerProfileComponent profile)
        {
            return new List<RewardItem> { CreateRandomReward(source, world, profile) };
        }
    }
}

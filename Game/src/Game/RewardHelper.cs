using System;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Makes rewards from their item ids ("Type_Subtype_Subtype2"). The type names the reward
    /// class: "Card" is CardReward, "ResetAgeGate" is ResetAgeGate.
    /// </summary>
    public static class RewardHelper
    {
        /// <summary>
        /// The reward of an item id with its quantity range; null (and a warning) for a type that
        /// no reward class makes.
        /// </summary>
        public static DatabaseReward CreateDatabaseReward(string itemId, int min, int max)
        {
            var fields = itemId.Split('_');
            var assembly = typeof(RewardHelper).Assembly;
            var type = assembly.GetType("Game." + fields[0] + "Reward") ?? assembly.GetType("Game." + fields[0]);
            if (type == null || !typeof(DatabaseReward).IsAssignableFrom(type))
            {
                Log.Warning("no reward type for " + itemId);
                return null;
            }
            var reward = (DatabaseReward)Activator.CreateInstance(type, true);
            reward.Id = itemId;
            reward.Type = fields[0];
            reward.Subtype = fields.Length > 1 ? fields[1] : null;
            reward.Subtype2 = fields.Length > 2 ? fields[2] : null;
            reward.Min = min;
            reward.Max = max;
            return reward;
        }

        /// <summary>
        /// The reward item of an item id and a quantity; null for an unknown type.
        /// </summary>
        public static RewardItem CreateRewardItem(string itemId, int quantity, RewardItem.TrackingSource source)
        {
            return CreateDatabaseReward(itemId, quantity, quantity)?.CreateRandomReward(source, null);
        }
    }
}

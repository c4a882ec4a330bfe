using System.Collections.Generic;
using System.Globalization;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Draws the rewards of reward tables. A reward table has one row per reward: its item id and
    /// the quantity range (Item, Min, Max).
    /// </summary>
    [Component("Game Specific/MetaGame/Rewards", false)]
    [KeepInHeadlessMode]
    public class RewardComponent : TableComponent
    {
        /// <summary>
        /// The items drawn from each row of the table, not yet claimed; null when there is no such
        /// table.
        /// </summary>
        public List<RewardItem> GetRewardsFromTableName(string tableName, PlayerProfileComponent profile, GameTrackingComponent.IncomeSource from)
        {
            Database.Table table;
            if (string.IsNullOrEmpty(tableName) || !Database.Tables.TryGetValue(tableName, out table))
                return null;
            var itemIndex = table.GetFieldIndex("Item");
            var minIndex = table.GetFieldIndex("Min");
            var maxIndex = table.GetFieldIndex("Max");
            var source = new RewardItem.TrackingSource { From = from };
            var rewards = new List<RewardItem>();
            foreach (var row in table.Rows)
            {
                var reward = RewardHelper.CreateDatabaseReward(row[itemIndex].ToString(),
                    int.Parse(row[minIndex].ToString(), CultureInfo.InvariantCulture),
                    int.Parse(row[maxIndex].ToString(), CultureInfo.InvariantCulture));
                if (reward != null)
                    rewards.AddRange(reward.CreateRandomRewards(source, World, profile));
            }
            return rewards;
        }
    }
}

using System.Collections.Generic;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// One reward won by a player: an item id ("Type_Subtype_Subtype2") and its quantity. Each kind
    /// of reward says in Claim what it gives, and how the UI shows it.
    /// </summary>
    public abstract class RewardItem
    {
        /// <summary>
        /// Where a reward comes from, for the game's tracking.
        /// </summary>
        public class TrackingSource
        {
            public GameTrackingComponent.IncomeSource From { get; set; }
            public int Step { get; set; }
            public object Data { get; set; }
        }

        public string Id { get; set; }
        public string Type { get; set; }
        public string Subtype { get; set; }
        public string Subtype2 { get; set; }
        public int Quantity { get; set; }
        public TrackingSource Source { get; set; }

        public RewardItem() { }

        public RewardItem(int quantity, DatabaseReward reward, TrackingSource source)
        {
            Quantity = quantity;
            Id = reward.Id;
            Type = reward.Type;
            Subtype = reward.Subtype;
            Subtype2 = reward.Subtype2;
            Source = source;
        }

        /// <summary>
        /// A copy of the item, to claim without changing the item itself.
        /// </summary>
        public RewardItem Clone()
        {
            return (RewardItem)MemberwiseClone();
        }

        /// <summary>
        /// Gives the reward to the player. The base item gives nothing.
        /// </summary>
        public virtual void Claim(World world, PlayerProfileComponent profile)
        {
        }

        public virtual string GetImage(World world, PlayerProfileComponent profile = null)
        {
            return "";
        }

        /// <summary>
        /// The localization id of the reward's name; by default its type.
        /// </summary>
        public virtual string GetName(World world, PlayerProfileComponent profile = null)
        {
            return Type;
        }

        /// <summary>
        /// The reward as the UI receives it.
        /// </summary>
        public virtual Dictionary<string, object> GetObject(World world, PlayerProfileComponent profile = null)
        {
            return new Dictionary<string, object>
            {
                { "id", Id },
                { "type", Type },
                { "subtype", Subtype },
                { "subtype2", Subtype2 },
                { "quantity", Quantity },
                { "img", GetImage(world, profile) },
                { "locId", GetName(world, profile) },
            };
        }
    }
}

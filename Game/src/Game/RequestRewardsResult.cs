using System.Collections.Generic;

namespace Game
{
    public enum RequestResultEnum
    {
        NO_ERROR,
        ERROR
    }

    /// <summary>
    /// The answer to a player's request for rewards: whether it was granted, and the rewards.
    /// </summary>
    public class RequestRewardsResult
    {
        public RequestRewardsResult(RequestResultEnum result)
        {
            Result = result;
        }

        public RequestResultEnum Result { get; set; }
        public List<RewardItem> Rewards { get; set; } = new List<RewardItem>();
    }
}

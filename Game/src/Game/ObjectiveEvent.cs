/*
 * Rewardable social event that also reads a target operation, a lobby banner and showcased prize
 * rewards from its JSON template.
 */
using Ixtarex.Engine;
using Ixtarex.OnlinePlatform;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Game
{
    public class ObjectiveEvent : RewardableEvent 
    {
        public string OperationTargetId { get; set; }
        public string BannerLobby { get; set; }
        public List<Reward> ShowcasedPrizes { get; set; }

        public override bool Initialize( SocialEvent e, int priority, JObject template )
        {
            // The base runs first, and its result is returned unchanged; the three extra fields
            // are read from the template even when the base returns false.
            bool result = base.Initialize( e, priority, template );
            OperationTargetId = template.Value< string >( "target_operation" );
            BannerLobby    = template.Value< string >( "banner_lobby" );
            ShowcasedPrizes = TimeLimitedEvent.ParseRewardList(template, "top_prizes");
            return result;
        }

    }
}

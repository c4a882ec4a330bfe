// Stand-in for the CRM's ads component (not the ads service's source): no ad is shown here, so no
// ad ever redirects the player.
using System;

namespace Ixtarex.Engine
{
    [Component("Online Platform/Business/Ads", false)]
    public class AdsComponent : CrmBaseComponent
    {
        public class AdRedirectionEventData : EventArgs
        {
            public string Destination { get; set; }
        }

        public event EventHandler<AdRedirectionEventData> AdRedirect;
    }
}

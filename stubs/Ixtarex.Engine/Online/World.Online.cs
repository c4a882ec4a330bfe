// Stand-in for the Ixtarex engine's World (not the engine's source): the online platform as the
// World hands it to the game (sign-in, the CRM), its localization, and the application events.
using System;
using Ixtarex.OnlinePlatform;

namespace Ixtarex.Engine
{
    public partial class World
    {
        private Authentication authentication;
        private Localization localization;

        /// <summary>The World's sign-in, made on first use.</summary>
        public Authentication Authentication
        {
            get { return authentication ?? (authentication = new Authentication(this)); }
        }

        /// <summary>The CRM of the signed-in user.</summary>
        public Crm CRM
        {
            get { return Authentication.Session.GetService<CrmService>().GetCRM(); }
        }

        public Localization Localization
        {
            get { return localization ?? (localization = new Localization()); }
        }

        public event Action AppResumed;
        public event Action AppMinimized;
        public event Action AppFocusGained;
        public event Action AppFocusLost;
    }
}

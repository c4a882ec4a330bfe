/*
 * Represents a named backend service as a small value type holding the service name and whether it
 * is a federated service. Named instances are exposed through static properties, and FedServices
 * gathers the federated ones into a list. Because the struct converts implicitly to string, an
 * instance can be passed wherever the service name is expected.
 */
using System.Collections.Generic;

namespace Ixtarex.OnlinePlatform
{
    public struct OnlineService
    {
        /// <summary>
        /// Null in a default instance; ToString then gives an empty string while the string
        /// conversion gives null.
        /// </summary>
        string service;

        internal bool IsFedService { get; private set; }

        /// <summary>
        /// Built with the default flag, so IsFedService is true for this service even though it is
        /// not in FedServices.
        /// </summary>
        private static readonly OnlineService environmentSwitcher = new OnlineService("eve");
        private static readonly OnlineService discovery = new OnlineService("pandora", false);
        private static readonly OnlineService gameportal = new OnlineService("game_portal", false);
        private static readonly OnlineService adsAgency = new OnlineService("ads_agency", false);
        private static readonly OnlineService marketing = new OnlineService("marketing_site", false);
        private static readonly OnlineService ecommerce = new OnlineService("ecomm_api_root", false);
        private static readonly OnlineService crmIap = new OnlineService("crm_iap", false);
        private static readonly OnlineService tracking = new OnlineService("etsv2", false);

        private static readonly OnlineService authentication = new OnlineService("auth");
        private static readonly OnlineService storage = new OnlineService("storage");
        private static readonly OnlineService leaderboard = new OnlineService("leaderboard");
        private static readonly OnlineService alert = new OnlineService("alert");
        private static readonly OnlineService configuration = new OnlineService("config");
        private static readonly OnlineService groupchat = new OnlineService("groupchat");
        private static readonly OnlineService lobby = new OnlineService("lobby");
        private static readonly OnlineService matchmaker = new OnlineService("matchmaker");
        private static readonly OnlineService message = new OnlineService("message");
        private static readonly OnlineService social = new OnlineService("social");
        private static readonly OnlineService asset = new OnlineService("asset");
        private static readonly OnlineService gameStats = new OnlineService("game_stats");

        /// <summary>
        /// The properties listed here read the static fields above, which are initialized first
        /// because static field initializers run in textual order; moving this list above them
        /// would fill it with default instances whose names are null.
        /// </summary>
        public static List<OnlineService> FedServices = new List<OnlineService>()
        {
            Authentication,
            Storage,
            Leaderboard,
            Alert,
            Configuration,
            GroupChat,
            Lobby,
            Matchmaker,
            Message,
            Social,
            Asset,
            GameStats,
        };

        /// <summary>
        /// fedService defaults to true, so only the services built with an explicit false are
        /// non-federated.
        /// </summary>
        OnlineService(string service, bool fedService = true)
        {
            this.service = service;
            IsFedService = fedService;
        }

        static public implicit operator string (OnlineService service)
        {
            return service.service;
        }

        /// <summary>
        /// Always marks the result as federated; FromName("pandora") therefore differs from
        /// Discovery in IsFedService although both carry the same name.
        /// </summary>
        static public OnlineService FromName(string service)
        {
            return new OnlineService(service);
        }

        public static OnlineService EnvironmentSwitcher => environmentSwitcher;
        public static OnlineService GamePortal => gameportal;
        public static OnlineService AdsAgency => adsAgency;
        public static OnlineService Marketing => marketing;
        public static OnlineService Ecommerce => ecommerce;
        public static OnlineService CrmIap => crmIap;
        public static OnlineService Tracking => tracking;
        public static OnlineService Discovery => discovery;
        public static OnlineService Authentication => authentication;
        public static OnlineService Storage => storage;
        public static OnlineService Leaderboard => leaderboard;
        public static OnlineService Alert => alert;
        public static OnlineService Configuration => configuration;
        public static OnlineService GroupChat => groupchat;
        public static OnlineService Lobby => lobby;
        public static OnlineService Matchmaker => matchmaker;
        public static OnlineService Message => message;
        public static OnlineService Social => social;
        public static OnlineService Asset => asset;
        public static OnlineService GameStats => gameStats;

        public override string ToString()
        {
            return service ?? "";
        }
    }
}

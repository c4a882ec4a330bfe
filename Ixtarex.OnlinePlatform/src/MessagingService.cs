/*
 * Hands out Messaging objects bound to the service's session; GetMessaging builds a new one on
 * every call, whatever transport name is given.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Ixtarex.Logs;
using Ixtarex.Util;
using Newtonsoft.Json.Linq;

namespace Ixtarex.OnlinePlatform
{
    public class MessagingService : Service
    {
        Dictionary<string, Messaging> messaging = new Dictionary<string, Messaging>();

        public Messaging GetMessaging(string transport)
        {
            return new Messaging(Session, transport);
        }
    }
}

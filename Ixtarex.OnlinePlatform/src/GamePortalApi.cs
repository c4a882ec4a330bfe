using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;

namespace Ixtarex.OnlinePlatform
{
    /// <summary>
    /// Builds the requests of the game portal service.
    /// </summary>
    public static class GamePortalApi
    {
        /// <summary>
        /// The portal request named request, with its parameters as a JSON object and the access
        /// token as the bearer of the call.
        /// </summary>
        public static FedRequestMessage SendRequest(Session session, string request, string accessToken, RequestParameters parameters)
        {
            var message = new FedRequestMessage(OnlineService.GamePortal, HttpMethod.Post, request, JObject.FromObject(parameters ?? new RequestParameters()));
            message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            return message;
        }
    }

    /// <summary>
    /// The named parameters of a game portal request.
    /// </summary>
    public class RequestParameters : Dictionary<string, string>
    {
    }
}

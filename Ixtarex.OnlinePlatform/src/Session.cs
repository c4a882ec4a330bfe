using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Ixtarex.OnlinePlatform
{
    /// <summary>
    /// A signed-in user's connection to the online platform: who it is (Credential), the federation
    /// that carries its requests, and the services built on it.
    /// </summary>
    public class Session
    {
        private readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();

        public Session(Credential credential, Federation federation, CancellationToken cancellationToken)
        {
            Credential = credential;
            Federation = federation;
            CancellationToken = cancellationToken;
        }

        public Credential Credential { get; private set; }
        public Federation Federation { get; private set; }

        /// <summary>
        /// Cancelled when the session ends.
        /// </summary>
        public CancellationToken CancellationToken { get; private set; }

        /// <summary>
        /// The session's one instance of the service, made on first use.
        /// </summary>
        public T GetService<T>() where T : Service, new()
        {
            lock (services)
            {
                Service service;
                if (!services.TryGetValue(typeof(T), out service))
                {
                    service = new T { Session = this };
                    services[typeof(T)] = service;
                }
                return (T)service;
            }
        }

        /// <summary>
        /// Sends the request and reads its JSON answer; an answer that is not a success throws
        /// OnlineRequestFailedException.
        /// </summary>
        public async Task<JsonResponse> JsonRequest(FedRequestMessage request, CancellationToken ct)
        {
            using (var response = await Federation.SendRequest(request, ct))
            {
                var body = await response.Content.ReadAsStringAsync(ct);
                if (!response.IsSuccessStatusCode)
                    throw new OnlineRequestFailedException(request, response.StatusCode, body);
                var token = string.IsNullOrEmpty(body) ? null : JToken.Parse(body);
                return new JsonResponse(token, response.Headers.Date?.UtcDateTime ?? DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Asks the authentication service for an access token with the given scopes, for the
        /// session's user unless credential names another.
        /// </summary>
        public async Task<string> GetAccessToken(string[] scopes, bool streamingScope = false, Credential? credential = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var body = new JObject();
            body["scopes"] = new JArray(scopes);
            body["streaming"] = streamingScope;
            body["credential"] = (credential ?? Credential).ToString();
            using (var request = new FedRequestMessage(OnlineService.Authentication, HttpMethod.Post, "access_token", body))
            {
                var response = await JsonRequest(request, cancellationToken);
                return (string)response.Token["access_token"];
            }
        }
    }
}

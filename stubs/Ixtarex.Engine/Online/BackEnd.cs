// Stand-in for the game's online back end (not its source): answers the federation's requests in
// this process, without a network. It serves access tokens (auth), the in-app store's catalogue
// (crm_iap) and game portal requests, which it echoes to callers holding a token it issued; any
// other request gets 404.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Ixtarex.Engine
{
    public class BackEnd : HttpMessageHandler
    {
        public static readonly BackEnd Instance = new BackEnd();

        private const string StoreCatalogue = @"{ ""items"": [
            { ""id"": ""hc_pack_small"", ""type"": ""HardCurrency"", ""quantity"": 100,
              ""pricing"": { ""currency_code"": ""USD"", ""current"": { ""price"": 0.99, ""content_id"": ""hc_pack_small.ios"" } } },
            { ""id"": ""starter_bundle"", ""type"": ""bundle"", ""quantity"": 1,
              ""bundle_items"": [ { ""item"": ""HardCurrency"", ""quantity"": 250 }, { ""item"": ""SoftCurrency"", ""quantity"": 5000 } ],
              ""pricing"": { ""currency_code"": ""USD"", ""current"": { ""price"": 4.99, ""content_id"": ""starter_bundle.ios"" } } } ] }";

        private readonly HashSet<string> accessTokens = new HashSet<string>();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            var route = request.RequestUri.AbsolutePath.Trim('/').Split(new[] { '/' }, 2);
            var body = request.Content == null ? new JObject() : JObject.Parse(await request.Content.ReadAsStringAsync(ct));
            switch (route[0])
            {
                case "auth" when route.Length > 1 && route[1] == "access_token":
                    var token = "at-" + Guid.NewGuid().ToString("N");
                    lock (accessTokens)
                        accessTokens.Add(token);
                    return Answer(HttpStatusCode.OK, new JObject { ["access_token"] = token, ["scopes"] = body["scopes"] });
                case "crm_iap" when route.Length > 1 && route[1] == "store":
                    return Answer(HttpStatusCode.OK, JObject.Parse(StoreCatalogue));
                case "game_portal" when route.Length > 1:
                    bool known;
                    lock (accessTokens)
                        known = request.Headers.Authorization != null && accessTokens.Contains(request.Headers.Authorization.Parameter);
                    if (!known)
                        return Answer(HttpStatusCode.Unauthorized, new JObject { ["error"] = "invalid access token" });
                    return Answer(HttpStatusCode.OK, new JObject { ["request"] = route[1], ["parameters"] = body });
                default:
                    return Answer(HttpStatusCode.NotFound, new JObject { ["error"] = "no such service request" });
            }
        }

        private static HttpResponseMessage Answer(HttpStatusCode status, JObject json)
        {
            var response = new HttpResponseMessage(status) { Content = new StringContent(json.ToString(), Encoding.UTF8, "application/json") };
            response.Headers.Date = DateTimeOffset.UtcNow;
            return response;
        }
    }
}

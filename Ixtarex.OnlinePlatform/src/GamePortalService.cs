/*
 * Sends a named game portal request after getting an access token with the auth and streaming
 * scopes, then returns the parsed JSON reply; the request object is disposed afterwards.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Ixtarex.OnlinePlatform
{
	public class GamePortalService : Service
	{
		public async Task<JsonResponse> SendRequest(string request, RequestParameters parameters, CancellationToken ct)
		{
			var accessToken = await Session.GetAccessToken(scopes: new[] { "auth" }, streamingScope: true, cancellationToken:ct);
			using (var fedRequest = GamePortalApi.SendRequest(Session, request, accessToken, parameters))
				return await JsonRequest(fedRequest, ct);
		}
	}
}

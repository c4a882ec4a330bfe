/*
 * Wraps social calls for events, connections and pending requests. Each method builds a request
 * through SocialApi, sends it with this session and disposes it after the reply. Replies either
 * come back as raw tokens or are mapped onto SocialEvent, SocialConnection and
 * SocialRequestObject. Most list and object reads replace a null result with an empty value. The
 * pending-choice call instead logs failures and returns null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using Ixtarex.Logs;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixtarex.OnlinePlatform
{
	public class SocialService : Service
	{
		public async Task<SocialEvent> GetEvent(string eventId, string lang, CancellationToken ct)
		{
			using (var request = SocialApi.GetEventRequest(Session, eventId, lang))
			{
				var response = await JsonRequest(request, ct);
				// The token is wrapped as it comes, with no shape check here.
				return new SocialEvent(response.Token);
			}
		}

		public async Task<List<SocialEvent>> GetEvents(IEnumerable<string> eventIDs, string lang, CancellationToken ct)
		{
			using (var request = SocialApi.GetEventsRequest(Session, eventIDs, lang))
			{
				var response = await JsonRequest(request, ct);

				var jArray = response.Token;
				var result = new List<SocialEvent>();
				// HasValues is false for an empty array or a primitive reply, giving an empty
				// list. For a JSON object, Children() would yield its properties rather than
				// elements.
				if (jArray.HasValues)
				{
					foreach (var token in jArray.Children())
						result.Add(new SocialEvent((token)));
				}

				return result;
			}
		}

		/// <summary>
		/// The credential is sent as a string and defaults to "me", unlike the Credential type used
		/// elsewhere.
		/// </summary>
		public async Task<JToken> GetEventRewards(string eventId, CancellationToken ct, string credential = "me")
		{
			using (var request = SocialApi.GetAwardParticipantsRequest(Session, eventId, credential))
			{
				var response = await JsonRequest(request, ct);
				return response.Token;
			}
		}

		public async Task<JToken> ParticipateEvent(string eventId, CancellationToken ct, string credential = "me")
		{
			using (var request = SocialApi.ParticipateEventRequest(Session, eventId, credential))
			{
				var response = await JsonRequest(request, ct);
				return response.Token;
			}
		}

		public async Task<JToken> UnparticipateEvent(string eventId, CancellationToken ct, string credential = "me")
		{
			using (var request = SocialApi.UnparticipateEventRequest(Session, eventId, credential))
			{
				var response = await JsonRequest(request, ct);
				return response.Token;
			}
		}

		public async Task<SocialRequestObject> GetAddConnectionRequest(Credential targetCredential, string connectionType = "friend", Credential? requesterCredential = null, bool requiredApproval = true, bool alertKairos = false, CancellationToken ct = default(CancellationToken))
		{
			SocialRequestObject result = null;
			using (var request = SocialApi.GetAddConnectionRequest(Session, targetCredential, connectionType, requesterCredential, requiredApproval, alertKairos))
			{
				var response = await JsonRequest(request, ct);
				result = response.Token?.ToObject<SocialRequestObject>();
			}
			
			return result ?? new SocialRequestObject();
		}
		
		public async Task<List<SocialConnection>> ListConnections(string connectionType = "friend", TimeSpan? timeSinceLastLogin = null, uint? limit = null, bool? online = null, CancellationToken ct = default(CancellationToken))
		{
			List<SocialConnection> result = new List<SocialConnection>();
			using (var request = SocialApi.GetConnectionListRequest(Session, connectionType, timeSinceLastLogin, limit, online))
			{
				var response = await JsonRequest(request, ct);
				var resultToken = response.Token;
				// A non-array reply yields an empty list.
				if (resultToken is JArray array)
					foreach (var token in array)
						switch (token)
						{
							// Only object elements are converted; primitives or nested arrays in
							// the reply are skipped silently.
							case JObject obj:
							{
								var connection = token.ToObject<SocialConnection>();
								result.Add(connection);
								break;
							}
						}
			}
			
			return result;
		}

		public async Task<List<SocialRequestObject>> GetPendingRequests(string requestType = null, uint? limit = null, uint? offset = null, CancellationToken ct = default(CancellationToken), string status = null)
		{
			List<SocialRequestObject> result = null;
			using (var request = SocialApi.GetPendingRequests(Session, requestType, limit, offset, status))
			{
				var response = await JsonRequest(request, ct);
				// A null token or null conversion is replaced below with an empty list.
				result = response.Token?.ToObject<List<SocialRequestObject>>();
			}

			return result ?? new List<SocialRequestObject>();
		}

		public async Task<List<SocialRequestObject>> GetSentPendingRequests(string requestType = null, uint? limit = null, uint? offset = null, CancellationToken ct = default(CancellationToken))
		{
			List<SocialRequestObject> result = null;
			using (var request = SocialApi.GetSentPendingRequests(Session, requestType, limit, offset))
			{
				var response = await JsonRequest(request, ct);
				// Same null handling as GetPendingRequests; no status filter is passed.
				result = response.Token?.ToObject<List<SocialRequestObject>>();
			}

			return result ?? new List<SocialRequestObject>();
		}

		public async Task CancelSentPendingRequest(string requestId, CancellationToken ct)
		{
			using (var request = SocialApi.CancelSentPendingRequest(Session, requestId))
			{
				// Sent through the federation directly; the reply body is not read.
				await Session.Federation.SendRequest(request, ct);
			}
		}
		
		/// <summary>
		/// Despite its name, this sends the deletion request built by SocialApi and returns
		/// nothing.
		/// </summary>
		public async Task GetDeleteConnectionRequest(Credential targetCredential, string connectionType = "friend", CancellationToken ct = default(CancellationToken))
		{
			using (var request = SocialApi.GetDeleteConnectionRequest(Session, targetCredential, connectionType))
			{
				await Session.Federation.SendRequest(request, ct);
			}
		}

		public async Task<SocialRequestObject> MakeChoiceOnPendingRequest(SocialApi.RequestOperation op, string requestId, CancellationToken ct)
		{
			SocialRequestObject pendingAnswer = null;
			using (var request = SocialApi.MakeChoiceOnPendingRequest(Session, op, requestId))
			{
				// Errors, including cancellation, are logged and not rethrown, so pendingAnswer
				// stays null and null is returned.
				try
				{
					var response = await JsonRequest(request, ct);
					pendingAnswer = response.Token?.ToObject<SocialRequestObject>();
				}
				catch (Exception e)
				{
					Log.Error($"{nameof(SocialService)}.MakeChoiceOnPendingRequest", nameof(SocialService), null, e);
				}
			}

			return pendingAnswer;
		}
	}
}

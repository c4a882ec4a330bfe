/*
 * Wraps matchmaker calls. Each method builds a request through MatchmakerApi, sends it through the
 * session's JSON path and disposes it once the reply arrives. Replies are turned into Room objects
 * or returned as raw JSON. Quick launch, automatch and game config let failures propagate to the
 * caller. Room search returns an empty list instead.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Ixtarex.Logs;

using Newtonsoft.Json.Linq;

namespace Ixtarex.OnlinePlatform
{
	public class MatchmakerService : Service
	{
		public async Task<Room> QuickLaunch(string serverType, CancellationToken ct, string host = null, int? port = null)
		{
			using (var request = MatchmakerApi.GetQuickLaunch(Session, serverType, host, port))
			{
				var response = await JsonRequest(request, ct);
				// The token is checked again after the reply, so a cancelled call throws rather
				// than returning a Room.
				ct.ThrowIfCancellationRequested();
				return new Room(response.Token);
			}
		}

		public async Task<Room> Automatch(string serverType, 
			string automatcher, 
			RoomUser user, 
			int? timeout = null, 
			Dictionary<string, object> filters = null, 
			int? score = null, 
			int? scoreMinRange = null, 
			int? scoreMaxRange = null, 
			bool? scoreAutomatchEnabled = null, 
			int? fill = null, 
			bool? midgameJoin = null, 
			int? joins = null, 
			bool? instant = null, 
			string country = null, 
			string team_room_id = null, 
			int? maxTags = null,
			CancellationToken ct = default(CancellationToken), 
			string host = null, 
			int? port = null,
			JObject defaultRoomArgs = null)
		{
			// The user is passed as its string form. Every optional argument, including nulls,
			// goes to MatchmakerApi unchanged.
			using (var request = MatchmakerApi.GetAutomatch(	Session, serverType, automatcher, user.ToString(), 
																	timeout, filters, 
																	score, scoreMinRange, scoreMaxRange, scoreAutomatchEnabled,
																	fill, midgameJoin, joins, instant, country, 
																	team_room_id, maxTags, host, port, defaultRoomArgs))
			{
				var response = await JsonRequest(request, ct);
				ct.ThrowIfCancellationRequested();
				return new Room(response.Token);
			}
		}
		public async Task<List<Room>> FindRooms(string serverType, Dictionary<string, object> filters, int limit, CancellationToken ct, string host = null, int? port = null)
		{
			// Any failure, including cancellation, is logged and becomes an empty list, so callers
			// cannot tell an error from a search with no rooms.
			try
			{
				using (var request = MatchmakerApi.FindRooms(Session, serverType, filters, limit, host, port))
				{
					var response = await JsonRequest(request, ct);
					ct.ThrowIfCancellationRequested();
					
					Log.Info($"[{Session?.Credential}] FindRooms response: {response.Token}", LogCategory.Online);
					// A reply that is not a JSON array is treated as no rooms; each array element
					// becomes one Room.
					var result = response.Token is JArray jArray ? jArray : new JArray();
					var rooms = new List<Room>();
					foreach (var token in result)
						rooms.Add(new Room(token));

					return rooms;
				}
			}
			catch (Exception e)
			{
				Log.Error($"[{Session?.Credential}] FindRooms failed", LogCategory.Online, null, e);
				return new List<Room>();
			}
		}
		public async Task<JObject> GetGameConfig(string serverType, CancellationToken ct)
		{
			using (var request = MatchmakerApi.GetGameConfig(Session, serverType))
			{
				var response = await JsonRequest(request, ct);
				ct.ThrowIfCancellationRequested();
				// Returns null when the reply is not a JSON object.
				return response.Token as JObject;
			}
		}
	}
}

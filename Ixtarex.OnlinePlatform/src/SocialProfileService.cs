/*
 * Reads and updates the social profile through SocialProfileApi requests. The read logs failures
 * and returns null. The updates log failures and rethrow them. Leaving all groups chains a profile
 * read with one ClanService call for each group.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Ixtarex.Logs;

using Newtonsoft.Json.Linq;

namespace Ixtarex.OnlinePlatform
{
	public class SocialProfileService : Service
	{
		public async Task<SocialProfile> GetSocialProfile(CancellationToken ct, Credential credential)
		{
			Log.Debug($"{nameof(SocialProfileService)}.GetSocialProfile(credential:{credential})", nameof(SocialProfileService));
			using (var request = SocialProfileApi.GetSocialProfile(Session, credential))
			{
				// Any error here, including cancellation, is logged and turned into a null result.
				try
				{
					var response = await Session.JsonRequest(request, ct);
					var token = response.Token as JObject;
					// Null when the reply body is not a JSON object.
					return token?.ToObject<SocialProfile>();
				}
				catch (Exception e)
				{
					Log.Error($"{nameof(SocialProfileService)}.GetSocialProfile(credential:{credential})", nameof(SocialProfileService), null, e);
					return null;
				}
			}
		}

		public async Task UpdateSocialProfile(CancellationToken ct, string name = null, string language = null, string country = null)
		{
			Log.Debug($"{nameof(SocialProfileService)}.UpdateSocialProfile(name:{name}, language:{language}, country:{country})", nameof(SocialProfileService));
			using (var request = SocialProfileApi.UpdateSocialProfile(Session, name, language, country))
			{
				// Failures are logged and then rethrown, so callers still see the exception.
				try
				{
					// Sent through the federation directly, because no JSON body is read from the
					// reply.
					await Session.Federation.SendRequest(request, ct);
				}
				catch (Exception e)
				{
					Log.Error($"{nameof(SocialProfileService)}.UpdateSocialProfile(name:{name}, language:{language}, country:{country})", nameof(SocialProfileService), null, e);
					throw;
				}
			}
		}

		public async Task UpdateStatusLine(CancellationToken ct, string statusLine = null)
		{
			Log.Debug($"{nameof(SocialProfileService)}.UpdateStatusLine(statusLine:{statusLine})", nameof(SocialProfileService));
			using (var request = SocialProfileApi.UpdateStatusLine(Session, statusLine))
			{
				try
				{
					await Session.Federation.SendRequest(request, ct);
				}
				catch (Exception e)
				{
					Log.Error($"{nameof(SocialProfileService)}.UpdateStatusLine(statusLine:{statusLine})", nameof(SocialProfileService), null, e);
					throw;
				}
			}
		}

		public async Task LeaveAllGroups(CancellationToken ct, Credential credential)
		{
			// A failed lookup yields null, so in that case no group is left and no error reaches
			// the caller.
			var user = await GetSocialProfile(ct, credential);
			if (user != null)
			{
				// Clans are left one at a time, in the profile's order. An exception from
				// LeaveClan stops the loop and leaves the remaining groups untouched.
				foreach (var clanId in user.Groups)
				{
					await Session.GetService<ClanService>().LeaveClan(clanId, ct);
				}
			}
		}
	}
}

/*
 * Wraps the clan endpoints of ClanApi for the current session: creating, leaving, reading,
 * joining, searching and changing clans. Each method builds a request, sends it with
 * Session.JsonRequest, Session.ObjectRequest or, for joining, Federation.SendRequest, and disposes
 * the request when the using block ends. Clans returned by CreateClan, GetClan and
 * IncrementClanField get their Session property set to this service's session; clans from searches
 * do not. Cancellation is handled two ways: GetClan, IncrementClanField and LeaveClan throw
 * OperationCanceledException after the reply, while the member lookup and the searches return
 * null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Logs;
using Ixtarex.Util;
using Newtonsoft.Json.Linq;

namespace Ixtarex.OnlinePlatform
{
    public class ClanService : Service
    {
        /// <summary>
        /// Optional arguments left null, and the default category "Clan", are handed to
        /// ClanApi.CreateClan unchanged. Here ct is the first parameter, unlike in LeaveClan.
        /// </summary>
        public async Task<Clan> CreateClan(CancellationToken ct,
            string clanName, string clanCategory = "Clan", string clanDescription = null,
            int? clanMaxSize = null, ClanMembership clanMembership = null, ClanType clanType = null, ClanVisibility clanVisibility = null,
            string clanAvatarUrl = null, int? score = null, int? matchmakingScore = null, int? recommendationScore = null,
            string recommendationFilter = null, int? daysOfflineBeforeDemotion = null, CustomProperties customParams = null)
        {
            Clan clan = null;
            using (FedRequestMessage request = ClanApi.CreateClan(Session, clanName, clanCategory, clanDescription,
                clanMaxSize, clanMembership, clanType, clanVisibility, clanAvatarUrl, score, matchmakingScore,
                recommendationScore, recommendationFilter, daysOfflineBeforeDemotion, customParams))
            {
                var response = await Session.ObjectRequest<Clan>(request, ct);
                clan = response.Value;
                // The clan comes from deserialization, so Session is assigned here before it is
                // handed back.
                clan.Session = Session;
            }
            return clan;
        }

        public async Task<Clan> LeaveClan(string clanId, CancellationToken ct)
        {
            Log.Debug($"ClanService.LeaveClan(clanId:{clanId})", subject: "ClanService");
            using (FedRequestMessage request = ClanApi.LeaveClan(Session, clanId))
            {
                var response = await Session.ObjectRequest<Clan>(request, ct);
                // Checked after the request has finished, so a cancellation that arrives late
                // still throws instead of returning the server's reply.
                ct.ThrowIfCancellationRequested();
                return response.Value;
            }
        }

        public async Task<Clan> GetClan(CancellationToken ct, string clanId, bool isMyClan)
        {
            Clan clan;
            using (var request = ClanApi.ShowClan(Session, clanId))
            {
                JsonResponse response = await Session.JsonRequest(request, ct);
                ct.ThrowIfCancellationRequested();
                JObject clanJson = response.Token as JObject;

                // Session is assigned before GetAllMembers is called, so the clan already has it
                // when its members are loaded.
                clan = clanJson.ToObject<Clan>();
                clan.Session = Session;
                await clan.GetAllMembers(ct);
                ct.ThrowIfCancellationRequested();
            }
            return clan;
        }

        public async Task<HttpResponseMessage> JoinClan(CancellationToken ct, string clanId)
        {
            using (FedRequestMessage request = ClanApi.JoinClan(Session, clanId, true))
            {
                // The raw response is returned without its status being checked; the using block
                // disposes only the request, so disposing the response is left to the caller.
                HttpResponseMessage responseMessage = await Session.Federation.SendRequest(request, ct);
                return responseMessage;
            }
        }

        /// <summary>
		/// Gets ClanMember data if exists.
		/// </summary>
		/// <param name="clanId">Clan id.</param>
		/// <param name="credential">Credential.</param>
		public async Task<ClanMember> GetMemberOfClan(string clanId, Credential credential, CancellationToken ct)
        {
            ClanMember member = null;

            using (var request = ClanApi.CheckMembership(Session, clanId, credential))
            {
                JsonResponse response = await Session.JsonRequest(request, ct);
                JObject clanMemberJson = response.Token as JObject;

                // Cancellation after the reply yields null instead of an exception, unlike
                // GetClan.
                if (ct.IsCancellationRequested)
                {
                    return null;
                }

                member = clanMemberJson.ToObject<ClanMember>();
            }

            return member;
        }

        public async Task<Clan> IncrementClanField(CancellationToken ct, string clanId, string clanField, int clanFieldIncrementBy, bool loadMembers = false)
        {
            Clan clan;
            using (var request = ClanApi.IncrementClanField(Session, clanId, clanField, clanFieldIncrementBy))
            {
                JsonResponse response = await Session.JsonRequest(request, ct);
                ct.ThrowIfCancellationRequested();
                JObject clanJson = response.Token as JObject;

                clan = clanJson.ToObject<Clan>();
                clan.Session = Session;
                // With loadMembers false the member list is not fetched; the cancellation check
                // after this block runs either way.
                if (loadMembers)
                {
                    await clan.GetAllMembers(ct);
                }
                ct.ThrowIfCancellationRequested();
            }
            return clan;
        }

        public async Task<List<Clan>> SearchClan(string category, int limit = 100, int offset = 0, bool random = false, CancellationToken ct = default(CancellationToken))
        {
            // This empty list is replaced on every path that reaches the end, so an empty result
            // comes only from an empty JSON array.
            List<Clan> clans = new List<Clan>();

            using (var request = ClanApi.SearchClans(Session, category, limit, offset, random))
            {
                JsonResponse response = await Session.JsonRequest(request, ct);
                JArray clansJson = response.Token as JArray;

                if (ct.IsCancellationRequested)
                {
                    return null;
                }

                clans = clansJson.ToObject<List<Clan>>();
            }

            return clans;
        }

        public async Task<List<Clan>> SearchClanByKeywords(string category, string keywords = null, int limit = 100, int offset = 0, CancellationToken ct = default(CancellationToken))
        {
            // Null, empty or whitespace keywords fall back to a plain category search with random
            // left false; for example keywords "  " with limit 20 and offset 40 becomes
            // SearchClan(category, 20, 40).
            if (String.IsNullOrWhiteSpace((keywords)))
            {
                return await SearchClan(category, limit, offset, ct: ct);
            }

            List<Clan> clans = new List<Clan>();

            using (var request = ClanApi.SearchClansByKeywords(Session, category, keywords, limit, offset))
            {
                JsonResponse response = await Session.JsonRequest(request, ct);
                JArray clansJson = response.Token as JArray;

                if (ct.IsCancellationRequested)
                {
                    return null;
                }

                clans = clansJson.ToObject<List<Clan>>();
            }

            return clans;
        }

        /// <summary>
        /// This search takes no offset, only a limit and an optional score.
        /// </summary>
        public async Task<List<Clan>> SearchClansByMatchmakingScore(string category, int limit = 100, int? score = null, CancellationToken ct = default(CancellationToken))
        {
            List<Clan> clans = new List<Clan>();

            using (var request = ClanApi.SearchClansByMatchmakingScore(Session, category, limit, score))
            {
                JsonResponse response = await Session.JsonRequest(request, ct);

                JArray clansJson = response.Token as JArray;

                if (ct.IsCancellationRequested)
                {
                    return null;
                }

                clans = clansJson.ToObject<List<Clan>>();
            }

            return clans;
        }

        /// <summary>
        /// ct is the first parameter here, so callers pass it positionally before category and
        /// filter.
        /// </summary>
        public async Task<List<Clan>> SearchClansByRecommendationScore(CancellationToken ct, string category, string filter, int limit = 100, int? score = null)
        {
            List<Clan> clans = new List<Clan>();

            using (var request = ClanApi.SearchClansByRecommendationScore(Session, category, filter, limit, score))
            {
                JsonResponse response = await Session.JsonRequest(request, ct);
                JArray clansJson = response.Token as JArray;

                if (ct.IsCancellationRequested)
                {
                    return null;
                }

                clans = clansJson.ToObject<List<Clan>>();
            }

            return clans;
        }
    }
}

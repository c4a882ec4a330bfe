using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtarex.OnlinePlatform
{
    /// <summary>
    /// Wraps the remote ban tool. Each method builds its request from Session and the two
    /// credential properties, so those must be set before any call. ApplyActions and
    /// RetrieveCampaigns log failures and rethrow, while the three list lookups log failures and
    /// return null instead.
    /// </summary>
    public class BanToolService : Service
    {
        #region Service setup
        /// <summary>
        /// Sent with every request together with BanToolPassword; neither is checked for null or
        /// empty here.
        /// </summary>
        public string BanToolCredential { get; set; }
        public string BanToolPassword{ get; set; }

        #endregion


        #region API
        /// <summary>
        /// Hands the users, sanction types and comment to a new BanToolCampaign bound to the
        /// current Session. Completes with no result; a failure is logged and then surfaces to the
        /// caller as the original exception.
        /// </summary>
        public async Task ApplyActions(CancellationToken ct, List<SuspiciousUser> users, List<BanToolCampaign.SanctionType> actions, string comment)
        {
            Log.Debug($"BanToolService.ApplyActions(users:{users})");
            try
            {
                BanToolCampaign campaign = new BanToolCampaign(Session);
                var response = await campaign.CreateCampaign(ct, BanToolCredential, BanToolPassword, users, actions, comment);
            }
            catch (Exception ex)
            {
                Log.ErrorWhen(true, $"BanToolService.ApplyActions(users:{users})", exception: ex);
                // A bare throw, rather than throw ex, keeps the original stack trace for the
                // caller.
                throw;
            }

        }

        

        /// <summary>
        /// Only page is required; each filter left null is passed on to
        /// BanToolApi.RetrieveCampaigns as null.
        /// </summary>
        public async Task<String> RetrieveCampaigns(CancellationToken ct, int page, string id = null, string creatorEmailAddress = null, string action = null, DateTime? startDate = null, DateTime? endDate = null, int? pageLimit = null, List<string> campaignAccountsType = null)
        {
            Log.Debug($"BanToolService.RetrieveCampaigns(page:{page}, id:{id}, creatorEmailAddress:{creatorEmailAddress}, action:{action}, startDate:{startDate}, endDate:{endDate}, pageLimit:{pageLimit}, campaignAccountsType:{campaignAccountsType})");
            // This using statement wraps the whole try/catch, so the request is disposed both
            // after the return and after a rethrown exception.
            using (var request = BanToolApi.RetrieveCampaigns(Session, BanToolCredential, BanToolPassword, page, id, creatorEmailAddress, action, startDate, endDate, pageLimit, campaignAccountsType))
            try
            {
                var resp = await Session.JsonRequest(request, ct);
                // The reply must be a JSON object here; any other token, such as an array, makes
                // the cast yield null and the method return an empty string. So an empty string
                // from a successful call does not by itself mean there were no campaigns.
                var res = resp.Token as Newtonsoft.Json.Linq.JObject;
                // Indented formatting gives callers a multi-line, pretty-printed string rather
                // than compact JSON.
                return res?.ToString(Formatting.Indented) ?? "";
            }
            catch (Exception ex)
            {
                Log.ErrorWhen(true, $"BanToolService.RetrieveCampaigns(page:{page}, id:{id}, creatorEmailAddress:{creatorEmailAddress}, action:{action}, startDate:{startDate}, endDate:{endDate}, pageLimit:{pageLimit}, campaignAccountsType:{campaignAccountsType})", exception: ex);
                throw;
            }
        }

        public async Task<String> RetrieveActions(CancellationToken ct)
        {
            Log.Debug($"BanToolService.RetrieveActions()");
            using (var request = BanToolApi.RetrieveActions(Session, BanToolCredential, BanToolPassword))
            {
                try
                {
                    var resp = await Session.JsonRequest(request, ct);
                    // Unlike campaigns, this list is expected as a JSON array; an object reply
                    // gives null from the cast and so an empty string, not an error.
                    var res = resp.Token as Newtonsoft.Json.Linq.JArray;
                    return res?.ToString(Formatting.Indented) ?? "";
                }
                catch (Exception ex)
                {
                    Log.Error($"BanToolService.RetrieveActions()", exception: ex);
                    // Failure is reported as null while success returns a string (possibly empty), so
                    // callers can only tell the two apart by checking for null; the exception
                    // itself is only logged, never rethrown.
                    return null;

                }
                return "";
            }
        }

        /// <summary>
        /// Same shape as RetrieveActions, including the null-on-failure contract and the array-only
        /// reply, against the assets request.
        /// </summary>
        public async Task<String> RetrieveAssets(CancellationToken ct)
        {
            Log.Debug($"BanToolService.RetrieveAssets()");
            using (var request = BanToolApi.RetrieveAssets(Session, BanToolCredential, BanToolPassword))
            {
                try
                {
                    var resp = await Session.JsonRequest(request, ct);
                    var res = resp.Token as Newtonsoft.Json.Linq.JArray;
                    return res?.ToString(Formatting.Indented) ?? "";
                }
                catch (Exception ex)
                {
                    Log.Error($"BanToolService.RetrieveAssets()", exception: ex);
                    return null;

                }
                return "";
            }
        }

        /// <summary>
        /// Same shape as RetrieveActions, including the null-on-failure contract and the array-only
        /// reply, against the reasons request.
        /// </summary>
        public async Task<String> RetrieveReasons(CancellationToken ct)
        {
            Log.Debug($"BanToolService.RetrieveReasons()");
            using (var request = BanToolApi.RetrieveReasons(Session, BanToolCredential, BanToolPassword))
            {
                try
                {
                    var resp = await Session.JsonRequest(request, ct);
                    var res = resp.Token as Newtonsoft.Json.Linq.JArray;
                    return res?.ToString(Formatting.Indented) ?? "";
                }
                catch (Exception ex)
                {
                    Log.Error($"BanToolService.RetrieveReasons()", exception: ex);
                    return null;

                }
                return "";
            }
        }
        #endregion

    }
}

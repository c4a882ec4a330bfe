/*
 * Sends profanity word-list and message-filter requests for the session through ProfanityApi and
 * Session.JsonRequest. AddWord and RemoveWord ignore the reply, ShowWords wraps the returned JSON
 * object in a Profanity, and FilterMessage builds a FilteredMessage from the reply plus the
 * original language and message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Ixtarex.OnlinePlatform
{
    public class ProfanityService : Service
    {
        public async Task AddWord(string word, string language, bool isBadWord, CancellationToken ct)
        {
            using (var request = ProfanityApi.AddWord(Session, word, language, isBadWord))
            {
                await Session.JsonRequest(request, ct);
            }
        }

        public async Task RemoveWord(string word, string language, CancellationToken ct)
        {
            using (var request = ProfanityApi.RemoveWord(Session, word, language))
            {
                await Session.JsonRequest(request, ct);
            }
        }

        public async Task<Profanity> ShowWords(CancellationToken ct)
        {
            using (var request = ProfanityApi.ShowWords(Session))
            {
                JsonResponse response = await Session.JsonRequest(request, ct);
                // A reply that is not a JSON object reaches Profanity as null.
                return new Profanity(response.Token as JObject);
            }
        }

        public async Task<FilteredMessage> FilterMessage(string language, string message, CancellationToken ct)
        {
            using (var request = ProfanityApi.FilterMessage(Session, language, message))
            {
                JsonResponse response = await Session.JsonRequest(request, ct);
                JObject filterJson = response.Token as JObject;
                // A cancellation noticed after the reply returns null rather than throwing, so
                // callers of FilterMessage must handle a null result.
                if (ct.IsCancellationRequested)
                {
                    return null;
                }
                return new FilteredMessage(filterJson,language,message);
            }
        }
    }
}

/*
 * Fetches and updates the user's details on the server. Current posts with no body, Update posts
 * the given JSON, and both return the reply as a JSON object or null on failure. The overloads
 * without a token share one cancellation source field, so Cancel stops whichever of them started
 * last.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Threading;

namespace EltaTo.WebApi
{
    public class UserDetails
    {
        static CancellationTokenSource _cts;
        public static void Cancel()
        {
            _cts?.Cancel();
        }

        public async static Task<JObject> Current()
        {
            // Current and Update both overwrite this field, so cancelling after an Update has
            // started reaches the Update, not an earlier Current.
            _cts = new CancellationTokenSource();
            var baseUrl = await Setting.Get(Key.BaseUrl).ConfigureAwait(false);
            return await Current(baseUrl, _cts.Token).ConfigureAwait(false);
        }

        public async static Task<JObject> Current(string baseUrl, CancellationToken cancelToken)
        {
            var results = await BaseApi.Current.HttpRequest(UrlBuilder.UserDetails, cancelToken).ConfigureAwait(false);
            // A failed request gives null.
            return results == null ? null : JObject.Parse(results);
        }

        public async static Task<JObject> Update(string jsonValue)
        {
            _cts = new CancellationTokenSource();
            var baseUrl = await Setting.Get(Key.BaseUrl).ConfigureAwait(false);
            return await Update(baseUrl, jsonValue, _cts.Token).ConfigureAwait(false);
        }

        public async static Task<JObject> Update(string baseUrl, string jsonValue, CancellationToken cancelToken)
        {
            var results = await BaseApi.Current.HttpRequest(UrlBuilder.UserDetailsUpdate, jsonValue, cancelToken).ConfigureAwait(false);
            // baseUrl is not used; a failed request gives null.
            return results == null ? null : JObject.Parse(results);
        }
    }
}

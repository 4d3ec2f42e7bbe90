/*
 * Posts a transaction as JSON and returns the reply parsed as a JSON object, or null on failure.
 * The single-argument Current reads the stored base URL and opens a new cancellation source that
 * Cancel can stop.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Threading;

namespace EltaTo.WebApi
{
    public class Transaction
    {
        static CancellationTokenSource _cts;
        public static void Cancel()
        {
            _cts?.Cancel();
        }

        public async static Task<JObject> Current(string jsonValue)
        {
            // Each call replaces the previous source, so Cancel reaches only the latest request.
            _cts = new CancellationTokenSource();
            var baseUrl = await Setting.Get(Key.BaseUrl).ConfigureAwait(false);
            return await Current(baseUrl, jsonValue, _cts.Token).ConfigureAwait(false);
        }

        public async static Task<JObject> Current(string baseUrl, string jsonValue, CancellationToken cancelToken)
        {
            var results = await BaseApi.Current.HttpRequest(UrlBuilder.Transaction, jsonValue, cancelToken).ConfigureAwait(false);
            // HttpRequest returns null on failure, and so does this; baseUrl is not used.
            return results == null ? null : JObject.Parse(results);
        }
    }
}

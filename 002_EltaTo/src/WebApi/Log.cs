/*
 * Posts a log entry as JSON and returns the server reply parsed as a JSON object, or null if the
 * request fails; Cancel stops the most recent parameterless call.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Threading;

namespace EltaTo.WebApi
{
    public class Log
    {
        static CancellationTokenSource _cts;
        public static void Cancel()
        {
            _cts?.Cancel();
        }

        public async static Task<JObject> Current(string jsonValue, string reference)
        {
            // A new source is made on each call, and only the latest one is reachable from Cancel.
            _cts = new CancellationTokenSource();
            var baseUrl = await Setting.Get(Key.BaseUrl).ConfigureAwait(false);
            return await Current(baseUrl, jsonValue, reference, _cts.Token).ConfigureAwait(false);
        }

        public async static Task<JObject> Current(string baseUrl, string jsonValue, string reference, CancellationToken cancelToken)
        {
            var result = await BaseApi.Current.HttpRequest(UrlBuilder.Log, jsonValue, cancelToken).ConfigureAwait(false);
            // HttpRequest returns null on failure, and so does this.
            return result == null ? null : JObject.Parse(result);
        }
    }
}

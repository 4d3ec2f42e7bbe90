/*
 * Looks up pharmacies near a coordinate, by postal code, or at a given URL, and each lookup
 * returns the server reply parsed as a JSON object. The overloads without a token create a fresh
 * cancellation source that Cancel can stop. Result and the token overloads take the caller's token
 * instead.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Threading;

namespace EltaTo.WebApi
{
    public class Pharmacy
    {
        static CancellationTokenSource _cts;
        public static void Cancel()
        {
            _cts?.Cancel();
        }

        public async static Task<JObject> Search(double latitude, double longitude)
        {
            _cts = new CancellationTokenSource();
            var baseUrl = await Setting.Get(Key.BaseUrl).ConfigureAwait(false);
            return await Search(baseUrl, latitude, longitude, _cts.Token).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts to the caller-supplied url as is, without going through UrlBuilder.
        /// </summary>
        public async static Task<JObject> Result(string url, CancellationToken cancelToken)
        {
            var results = await BaseApi.Current.HttpRequest(url, cancelToken).ConfigureAwait(false);
            return JObject.Parse(results);
        }

        public async static Task<JObject> Search(string baseUrl, double latitude, double longitude, CancellationToken cancelToken)
        {
            var results = await BaseApi.Current.HttpRequest(UrlBuilder.Pharmacy(latitude, longitude), cancelToken).ConfigureAwait(false);
            return JObject.Parse(results);
        }

        /// <summary>
        /// Unlike Search, Zip reads no base URL from settings before sending.
        /// </summary>
        public async static Task<JObject> Zip(int zip)
        {
            _cts = new CancellationTokenSource();
            return await Zip(zip, _cts.Token).ConfigureAwait(false);
        }

        public async static Task<JObject> Zip(int zip, CancellationToken cancelToken)
        {
            var results = await BaseApi.Current.HttpRequest(UrlBuilder.PharmacyZip(zip), cancelToken).ConfigureAwait(false);
            return JObject.Parse(results);
        }
    }
}

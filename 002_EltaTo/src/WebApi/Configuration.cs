using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;

namespace EltaTo.WebApi
{
    /// <summary>
    /// This settings fetch is also what sets the base URL, app version, tile refresh and pharmacy
    /// type that the other calls depend on.
    /// </summary>
    public class Configuration
    {
        static string _searchUrl;
        static CancellationTokenSource _cts;
        public static void Cancel()
        {
            _cts?.Cancel();
        }

        public async static Task<Models.Configuration> Current()
        {
            // A new source replaces the last one, so Cancel reaches only the newest call. Older
            // ones can no longer be cancelled.
            _cts = new CancellationTokenSource();
            var baseUrl = await Setting.Get(Key.BaseUrl).ConfigureAwait(false);
            return await Current(baseUrl, _cts.Token).ConfigureAwait(false);
        }

        public async static Task<Models.Configuration> Current(string baseUrl, CancellationToken cancelToken)
        {
            Models.Configuration obj = null;
            // The base URL passed in is not used; the address comes from UrlBuilder.
            var jsonValue = await BaseApi.Current.HttpRequest(UrlBuilder.Configuration, cancelToken).ConfigureAwait(false);

            // On a failed request nothing is stored and null is returned, so the caller has to
            // check for it.
            if (jsonValue != null)
            {
                obj = JsonConvert.DeserializeObject<Models.Configuration>(jsonValue);
                Setting.Put(Key.BaseUrl, obj.BaseUrl);
                Setting.Put(Key.AppVersion, obj.AppVersion);
                Tile2.ForceUpdate(obj.BaseUrl);
                Pharmacy2.Type = obj.PharmacyType;
            }
            return obj;
        }
    }
}

/*
 * Loads the app configuration from the server, archives each fetched copy, and falls back to the
 * newest archived copy when the request fails. A loaded configuration is then pushed into
 * settings, the tile and pharmacy helpers and the configuration manager. The parameterless Current
 * reads the stored base URL and uses a fresh cancellation source that Cancel can stop.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using EltaTo.DataAccessLayer;
using EltaTo.Managers;
using EltaTo.Models;

namespace EltaTo.WebApi
{
    public class Configuration
    {
        static string _searchUrl;

        /// <summary>
        /// The Basic credentials ("user:password") sent with every request.
        /// </summary>
        public static string Authentication { get; set; } = "eltato:eltato";
        /// <summary>
        /// Replaced on each parameterless Current call, so Cancel stops only the most recent
        /// request.
        /// </summary>
        static CancellationTokenSource _cts;
        public static void Cancel()
        {
            _cts?.Cancel();
        }

        public async static Task<Models.Configuration> Current()
        {
            _cts = new CancellationTokenSource();
            var baseUrl = await Setting.Get(Key.BaseUrl).ConfigureAwait(false);
            return await Current(baseUrl, _cts.Token).ConfigureAwait(false);
        }

        public async static Task<Models.Configuration> Current(string baseUrl, CancellationToken cancelToken)
        {
            Models.Configuration obj = null;
            var jsonValue = await BaseApi.Current.HttpRequest(UrlBuilder.Configuration, cancelToken).ConfigureAwait(false);

            // A fetched document is archived; on a failed request the last archived one is used,
            // and with none nothing is stored and null is returned, so the caller has to check
            // for it.
            if (jsonValue != null)
            {
                // The raw JSON text is archived rather than the object, so it can be deserialized
                // again after a later failure.
                obj = JsonConvert.DeserializeObject<Models.Configuration>(jsonValue);
                await ConfigurationArchiveRepository.Current.Save(new ConfigurationArchive { ConfigVersion = obj.Version, ConfigJson = jsonValue, DateCreated = DateTime.UtcNow }).ConfigureAwait(false);
            }
            else
            {
                // LastId picks the most recently saved archive row, which GetById then loads.
                var archive = await ConfigurationArchiveRepository.Current.GetById(await ConfigurationArchiveRepository.Current.LastId().ConfigureAwait(false)).ConfigureAwait(false);
                obj = archive == null ? null : JsonConvert.DeserializeObject<Models.Configuration>(archive.ConfigJson);
            }
            if (obj != null)
            {
                // Storing the server-given base URL means the next parameterless call reads this
                // value.
                Setting.Put(Key.BaseUrl, obj.BaseUrl);
                Setting.Put(Key.AppVersion, obj.AppVersion);
                Tile2.ForceUpdate(obj.BaseUrl);
                Pharmacy2.Type = obj.PharmacyType;
                ConfigurationManager.Current.Config = obj;
            }
            return obj;
        }
    }
}

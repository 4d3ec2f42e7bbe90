using System;
using System.Net;
using System.Net.Http;
using System.Linq;
using EltaTo.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using System.Net.Http.Headers;
using ModernHttpClient;
using SQLite;
using Newtonsoft.Json.Linq;
using System.Text;

namespace EltaTo.WebApi
{
    public partial class BaseApi
    {
        /// <summary>
        /// One shared instance, created lazily and thread-safely on first use.
        /// </summary>
        private static readonly Lazy<BaseApi> _instance = new Lazy<BaseApi>(() => new BaseApi());
        private HttpClient _httpClient;

        public static BaseApi Current
        {
            get { return _instance.Value; }
        }

        private BaseApi()
        {
            InitHandler(new NativeMessageHandler());
        }

        private void InitHandler(NativeMessageHandler handler)
        {
            handler.UseDefaultCredentials = true;
            handler.CookieContainer = new CookieContainer();
            handler.UseCookies = true;
            handler.ClientCertificateOptions = ClientCertificateOption.Automatic;
            // _httpClient stays null until this runs, and HttpRequest uses it without checking.
            _httpClient = new HttpClient(handler);
        }

        private string _sessionHashCookie;
        public string SessionHashCookie { set { _sessionHashCookie = value; } }

        private void AddHeaders(HttpRequestMessage message)
        {
            // The headers go on each request, not on the shared client, so requests sent at the
            // same time don't change each other's headers.
            message.Headers.ConnectionClose = true;
            message.Headers.Add("X-Requested-With", "XMLHttpRequest");
            // Basic auth carries Configuration.Authentication encoded as ASCII then Base64;
            // non-ASCII characters turn into '?'.
            message.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(Configuration.Authentication)));
            message.Headers.UserAgent.Add(new ProductInfoHeaderValue("EltaTo", null));
        }

        private void AddCookies(HttpRequestMessage message)
        {
            // The stored Set-Cookie value is sent back as is, attributes and all. A new client
            // starts with no session value and sends no Cookie header.
            if (!string.IsNullOrEmpty(this._sessionHashCookie))
            {
                message.Headers.Add("Cookie", this._sessionHashCookie);
            }
        }

        private void ParseSessionCookies(HttpResponseMessage response)
        {
            // Only the first Set-Cookie value is kept; any later ones in the same response are
            // dropped.
            var setCookie = response.Headers.FirstOrDefault(h => h.Key == "Set-Cookie");

            if (setCookie.Key != null)
            {
                var value = setCookie.Value.FirstOrDefault();

                if (value != null)
                {
                    this._sessionHashCookie = value;
                }
            }
        }
    }
}

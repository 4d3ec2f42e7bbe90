/*
 * Sends POST requests through the shared client and hands back the response body as text, with
 * null standing for any failure. Both overloads follow the same order: per-request headers, a
 * cancellation check, the stored session cookie, the send, and then saving any Set-Cookie reply so
 * that the next call carries it. The second overload also attaches a JSON body.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using EltaTo.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using System.Threading;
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
        /// Posts with no body; callers parse the returned string themselves.
        /// </summary>
        async internal Task<string> HttpRequest(string url, CancellationToken cancelToken)
        {
            // Call asynchronous network methods in a try/catch block to handle exceptions.
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, url);
                AddHeaders(request);
                // Cancellation is observed at this check, before anything is sent; SendAsync
                // itself is not passed the token.
                cancelToken.ThrowIfCancellationRequested();
                AddCookies(request);
                var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
                // Runs before the status check, so a session cookie from an error response is kept
                // too.
                ParseSessionCookies(response);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return content;
                }
            }
            catch (TaskCanceledException ex)
            {
            }
            catch (HttpRequestException ex)
            {
                // Only network-level failures show a toast; cancellation, a non-success status and
                // other exceptions return null without one.
                Alert.Current.ToastLong("Connection Error");
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// Same steps as the body-less overload, but jsonValue is posted as the request body.
        /// </summary>
        async internal Task<string> HttpRequest(string url, string jsonValue, CancellationToken cancelToken)
        {
            // Call asynchronous network methods in a try/catch block to handle exceptions.
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, url);
                AddHeaders(request);
                cancelToken.ThrowIfCancellationRequested();
                AddCookies(request);
                request.Content = new StringContent(jsonValue, Encoding.UTF8, "application/json");
                var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
                ParseSessionCookies(response);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return content;
                }
            }
            catch (TaskCanceledException ex)
            {
            }
            catch (HttpRequestException ex)
            {
                Alert.Current.ToastLong("Connection Error");
            }
            catch (Exception ex)
            {
            }

            return null;
        }
    }
}

#region

using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using EltaTo.Models;
using Newtonsoft.Json.Linq;

#endregion

namespace EltaTo.WebApi
{
	/// <summary>
	/// Static helper for cancelling pending web requests; the token source is shared by every
	/// caller, not per instance.
	/// </summary>
	public class Web
	{
		public Web() {}
		static CancellationTokenSource _cts;
		
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static void Cancel()
		{
			_cts?.Cancel();
		}

		/// <summary>
		/// Searches the configured web search for a term; a new token source replaces the last.
		/// </summary>
		public async static Task<WebSearchResult> Search(string term)
		{
			_cts = new CancellationTokenSource();
			var json = await BaseApi.Current.HttpRequest(UrlBuilder.Search(term), _cts.Token).ConfigureAwait(false);
			return json == null ? null : new WebSearchResult(JObject.Parse(json));
		}
	}
}

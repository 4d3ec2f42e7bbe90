using System.Net;
using System.Text.RegularExpressions;

namespace EltaTo.future
{
	/// <summary>
	/// Reads the plain text out of a piece of HTML.
	/// </summary>
	public class Html
	{
		public string Text { get; private set; }

		/// <summary>
		/// Drops the tags and decodes the entities; null gives an empty text.
		/// </summary>
		public static Html TryParse(string html)
		{
			var text = Regex.Replace(html ?? string.Empty, "<[^>]*>", string.Empty);
			return new Html { Text = WebUtility.HtmlDecode(text).Trim() };
		}
	}
}

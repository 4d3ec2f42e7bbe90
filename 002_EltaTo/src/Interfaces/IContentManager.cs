using System.Collections.Generic;
using System.Net;

namespace EltaTo.Interfaces
{
	/// <summary>
	/// Contract for cookie and login state, kept by each platform so shared code can read cookies
	/// and log out.
	/// </summary>
	public interface IContentManager
	{
		string GetCookieValue(string key);
		List<Cookie> GetCookies();
		void ClearContent();
		void Logout();
		bool IsAppSrcCookieSetForUrl();
		bool IsAppVersionCookieSetForUrl();

		string GetLocalFilePath(string filename);
	}
}

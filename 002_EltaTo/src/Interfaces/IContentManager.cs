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

		IAppService AppService { get; }
		IAlertManager AlertManager { get; }
	}

	/// <summary>
	/// The platform's app-wide actions that shared code can start.
	/// </summary>
	public interface IAppService
	{
		void ClearHistory();
	}

	/// <summary>
	/// The platform's modal alert.
	/// </summary>
	public interface IAlertManager
	{
		System.Threading.Tasks.Task ShowDialog<T>(T context, string title, string message, string button);
	}
}

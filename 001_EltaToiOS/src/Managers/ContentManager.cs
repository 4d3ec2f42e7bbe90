using System;
using System.Security;
using EltaTo.Models;
using Foundation;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EltaTo.Interfaces;
using EltaTo.Managers;
using EltaTo.Utils;
using EltaTo.iOS.WebControllers;

namespace EltaTo.iOS.Managers
{
	/// <summary>
	/// Class-level SecurityCritical marking; several members repeat it explicitly.
	/// </summary>
	[SecurityCritical]
	public class ContentManager : Interfaces.IContentManager
	{
		IAppService _appService;
		IAlertManager _alertManager = new AlertManager();

		public ContentManager()
		{
			_appService = new AppService(this);
		}

		public IAppService AppService => _appService;

		public IAlertManager AlertManager => _alertManager;

		/// <summary>
		/// The app's files are kept here.
		/// </summary>
		static string ContentFolder => Path.Combine(PathFinder.GetDataFolder(), "content");

		static CookieSettings CookieNames => ConfigurationManager.Current.Config?.CookieNames;

		public void Logout()
		{
			foreach (var cookie in Cookies)
			{
				NSHttpCookieStorage.SharedStorage.DeleteCookie(cookie);
			}
			SetDefaultCookies();
			Settings.Current.Logout();
		}

		/// <summary>
		/// Tells the web pages that they are shown in the app, and in which server version.
		/// </summary>
        public void SetDefaultCookies()
		{
			if (CookieNames == null)
			{
				return;
			}
			AddCookie(CookieNames.ApplicationSource, "ios", DateTime.UtcNow.AddYears(1), false);
			AddCookie(CookieNames.ApplicationServerVersion, Constants.APP_SERVER_VERSION, DateTime.UtcNow.AddYears(1), false);
        }

        [SecurityCritical]
		public void AddCookie(string name, string value, DateTime expires, bool isSecure)
		{
			AddCookie(new NSHttpCookie(name, value, "/", Constants.APP_DOMAIN) { ExpiresDate = (NSDate)expires, IsSecure = isSecure });
		}

		public void AddCookie(NSHttpCookie cookie)
		{
			NSHttpCookieStorage.SharedStorage.SetCookie(cookie);
		}

		/// <summary>
		/// Every cookie in the shared store; empty when there are none.
		/// </summary>
		public static List<NSHttpCookie> Cookies
        {
            get
            {
				return NSHttpCookieStorage.SharedStorage.Cookies.ToList();
            }
        }

		public string GetCookieValue(string key)
		{
			return Cookies.FirstOrDefault(c => c.Name == key)?.Value;
		}

		public List<System.Net.Cookie> GetCookies()
		{
			return Cookies.Select(c => new System.Net.Cookie(c.Name, c.Value, c.Path, c.Domain)).ToList();
		}

		public bool IsAppSrcCookieSetForUrl()
		{
			return CookieNames != null && GetCookieValue(CookieNames.ApplicationSource) != null;
		}

		public bool IsAppVersionCookieSetForUrl()
		{
			return CookieNames != null && GetCookieValue(CookieNames.ApplicationServerVersion) != null;
		}

		public string GetLocalFilePath(string filename)
		{
			Directory.CreateDirectory(ContentFolder);
			return Path.Combine(ContentFolder, filename);
		}

		/// <summary>
		/// The web views' shared session data goes with a new process pool.
		/// </summary>
		private void ClearCache()
		{
			WebProcess.Clear();
		}

		[SecurityCritical]
		public void ClearContent()
		{
			ClearCache();
			ClearFiles(new DirectoryInfo(ContentFolder));
		}

        [SecurityCritical]
		private void ClearFiles(DirectoryInfo directory)
		{
			if (!directory.Exists)
			{
				return;
			}
			foreach (var file in directory.GetFiles())
			{
				file.Delete();
			}
			foreach (var child in directory.GetDirectories())
			{
				ClearFiles(child);
				child.Delete();
			}
		}

        /// <summary>
        /// The cookies of the app's own domain.
        /// </summary>
        public static List<NSHttpCookie> RensaRenCookies
        {
            [SecurityCritical]
            get
            {
				return Cookies.FindAll(c => c.Domain != null && c.Domain.EndsWith(Constants.APP_DOMAIN, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// The cookies that outlive the session, i.e. that have an expiry date.
        /// </summary>
        public static List<NSHttpCookie> PersistentCookies
        {
            [SecurityCritical]
            get
            {
				return Cookies.FindAll(c => c.ExpiresDate != null);
            }
        }
    }
}

using System;
using System.Security;
using EltaTo.Models;
using Foundation;
using System.Collections.Generic;
using System.IO;
using EltaTo.Enums;
using EltaTo.iOS.WebControllers;

namespace EltaTo.iOS.Managers
{
	/// <summary>
	/// Class-level SecurityCritical marking; several members repeat it explicitly.
	/// </summary>
	[SecurityCritical]
	public class ContentManager : Interfaces.IContentManager
	{
		public void Logout()
		{
		}

        public void SetDefaultCookies()
		{
        }

        [SecurityCritical]
		public void AddCookie(string name, string value, DateTime expires, bool isSecure)
		{			
		}

		public void AddCookie(NSHttpCookie cookie)
		{
		}

		/// <summary>
		/// The getter always returns null, so callers must handle a null list rather than an empty
		/// one.
		/// </summary>
		public static List<NSHttpCookie> Cookies
        {
            get
            {
				return null;
            }
        }

		private void ClearCache()
		{
		}

		[SecurityCritical]
		public void ClearContent()
		{	
		}

        [SecurityCritical]
		private void ClearFiles(DirectoryInfo directory)
		{
		}

        /// <summary>
        /// Always returns null, like Cookies; callers must check for null before iterating.
        /// </summary>
        public static List<NSHttpCookie> RensaRenCookies
        {
            [SecurityCritical]
            get
            {
				return null;
            }
        }

        /// <summary>
        /// Always returns null as well; treat a null result the same as no persistent cookies.
        /// </summary>
        public static List<NSHttpCookie> PersistentCookies
        {
            [SecurityCritical]
            get
            {
				return null;
            }
        }
    }
}

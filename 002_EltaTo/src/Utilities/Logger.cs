using System;
using EltaTo;
using EltaTo.Managers;

namespace Utilities
{
	/// <summary>
	/// Error log that writes through the app's event log.
	/// </summary>
	public static class Logger
	{
		public static void Log(string message, Exception exp)
		{
			LogManager.Current.Log($"{message}: {exp}", true);
		}
	}

	/// <summary>
	/// The device's stable identifier, sent for ad-free validation; made once and kept with the
	/// user's guid.
	/// </summary>
	public static class DcUuid
	{
		public static string GetUuid()
		{
			if (string.IsNullOrWhiteSpace(Settings.Current.UserGuid))
			{
				Settings.Current.UserGuid = Guid.NewGuid().ToString();
			}
			return Settings.Current.UserGuid;
		}
	}
}

using System;
using System.IO;

namespace EltaTo.Utils
{
	/// <summary>
	/// The app's private writable folder: DATA_FOLDER when set, else the personal folder.
	/// </summary>
	public static class PathFinder
	{
		public static string GetDataFolder()
		{
			var folder = Environment.GetEnvironmentVariable("DATA_FOLDER");
			if (string.IsNullOrWhiteSpace(folder))
			{
				folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
			Directory.CreateDirectory(folder);
			return folder;
		}
	}
}

/*
 * Gives blocking file operations over the user's Personal folder. Save and Get wait on SaveAsync
 * and GetAsync, and the deletes return false when nothing is there.
 */
using System;
using System.IO;

namespace EltaTo.iOS.Services
{
	/// <summary>
	/// The synchronous half of the file service, on the same Personal folder.
	/// </summary>
	public partial class FileService
	{
		static string Root => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

		/// <summary>
		/// Creating a directory that already exists does nothing, so this can run before any write.
		/// </summary>
		void EnsureExists()
		{
			Directory.CreateDirectory(Root);
		}

		/// <summary>
		/// Temp paths point into the system temp folder, not under Root.
		/// </summary>
		public string GetTempFilePath(string fileName)
		{
			return Path.Combine(Path.GetTempPath(), fileName);
		}

		public bool Save(string content, string path)
		{
			return SaveAsync(content, path).GetAwaiter().GetResult();
		}

		public string Get(string path)
		{
			return GetAsync(path).GetAwaiter().GetResult();
		}

		public bool Delete(string fileName)
		{
			var filePath = Path.Combine(Root, fileName);
			if (!File.Exists(filePath))
				return false;
			File.Delete(filePath);
			return true;
		}

		public bool DeleteDirectory(string directoryName)
		{
			var directory = Path.Combine(Root, directoryName);
			if (!Directory.Exists(directory))
				return false;
			// Deletes recursively, so the folder goes with all its files and subfolders.
			Directory.Delete(directory, true);
			return true;
		}
	}
}

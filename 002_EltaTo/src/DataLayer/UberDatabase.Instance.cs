using System.IO;
using SQLite;

using EltaTo.Models;
using EltaTo.Utils;

namespace EltaTo.DataLayer
{
	public partial class UberDatabase
	{
		public UberDatabase(string path) : base(path)
		{
		}

		public static UberDatabase Instance { get; set; }

		public static bool Initialized { get; set; }

		/// <summary>
		/// The database file in the app's data folder.
		/// </summary>
		public static new string DatabasePath
		{
			get { return Path.Combine(PathFinder.GetDataFolder(), Constants.APP_DATABASE_NAME); }
		}
	}
}

using EltaTo.DataLayer;

namespace EltaTo
{
	/// <summary>
	/// The shared asynchronous connection to the app's database file.
	/// </summary>
	public static class Database
	{
		static UberDatabaseAsync _polledDb;

		/// <summary>
		/// Opened on first use, and again when the data folder has moved.
		/// </summary>
		public static UberDatabaseAsync PolledDb
		{
			get
			{
				var path = UberDatabase.DatabasePath;
				if (_polledDb == null || _polledDb.DatabasePath != path)
				{
					_polledDb = new UberDatabaseAsync(path);
				}
				return _polledDb;
			}
		}
	}
}

using SQLite;

using EltaTo.Interfaces;
using EltaTo.Utilities;

namespace EltaTo.DataLayer
{
	public class UberDatabaseAsync: SQLiteAsyncConnection
	{
	    /// <summary>
	    /// Write-only; setting it writes the shared UberDatabase flag, so both classes report the
	    /// same state.
	    /// </summary>
	    public static bool Initialized
	    {
	        set { UberDatabase.Initialized = value; }
	    }
    }
}

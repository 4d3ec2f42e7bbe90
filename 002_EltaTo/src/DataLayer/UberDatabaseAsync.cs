/*
 * Extends the async SQLite connection with per-model update, delete-by-key and save helpers. It
 * shares the Initialized flag with UberDatabase, so both report the same state.
 */
using System.Threading.Tasks;
using SQLite;

using EltaTo.Models;
using EltaTo.Interfaces;
using EltaTo.Utilities;

namespace EltaTo.DataLayer
{
	public class UberDatabaseAsync: SQLiteAsyncConnection
	{
	    public UberDatabaseAsync(string path) : base(path)
	    {
	    }

	    /// <summary>
	    /// This has no storage of its own: reads and writes go to UberDatabase.Initialized.
	    /// </summary>
	    public static bool Initialized
	    {
	        get { return UberDatabase.Initialized; }
	        set { UberDatabase.Initialized = value; }
	    }

	    public Task<int> UpdateConfigurationArchiveAsync(ConfigurationArchive item)
	    {
	        return UpdateAsync(item);
	    }

	    public Task<int> RemoveConfigurationArchiveWithIDAsync(int id)
	    {
	        // The id is matched against the primary key. The returned count is the number of rows
	        // deleted, which is 0 when no row has that id.
	        return DeleteAsync<ConfigurationArchive>(id);
	    }

	    public Task<int> UpdateTransactionReceiptAsync(TransactionReceipt item)
	    {
	        return UpdateAsync(item);
	    }

	    public Task<int> RemoveTransactionReceiptWithIDAsync(int id)
	    {
	        return DeleteAsync<TransactionReceipt>(id);
	    }

	    /// <summary>
	    /// Inserts an item that has no id yet, otherwise updates it; the item gets its new id.
	    /// </summary>
	    public async Task<T> SaveAsync<T>(T item) where T : IBusinessEntity
	    {
	        // An Id of 0 means the item was never saved. Any other value goes to UpdateAsync, even
	        // one with no stored row, and then 0 rows change and nothing is inserted.
	        if (item.Id == 0)
	            await InsertAsync(item).ConfigureAwait(false);
	        else
	            await UpdateAsync(item).ConfigureAwait(false);
	        // This is the same instance that was passed in, not a copy read back from the
	        // database.
	        return item;
	    }
    }
}

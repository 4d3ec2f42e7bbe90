using System.Collections.Generic;
using System.Threading.Tasks;
using EltaTo.Models;

namespace EltaTo.DataAccessLayer
{
    /// <summary>
    /// Class TransactionReceiptRepository.
    /// </summary>
    public class TransactionReceiptRepository
    {
        /// <summary>
        /// Created on first read of Current and reused after that. The constructor is protected, so
        /// subclasses can supply the shared instance.
        /// </summary>
        protected static TransactionReceiptRepository _repository;

        /// <summary>
        /// Gets the current repository instance.
        /// </summary>
        /// <value>The current.</value>
        public static TransactionReceiptRepository Current
        {
            get
            {
                if (_repository == null)
                    _repository = new TransactionReceiptRepository();

                return _repository;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        protected TransactionReceiptRepository()
        {
        }

        /// <summary>
        /// Saves the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>Task&lt;TransactionReceipt&gt;.</returns>
        public async Task<TransactionReceipt> Save(TransactionReceipt item)
        {
            return await Database.PolledDb.SaveAsync(item).ConfigureAwait(false);
        }

        /// <summary>
        /// Lasts the id by user.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="local">The local.</param>
        /// <returns>Task&lt;System.Int32&gt;.</returns>
        public async Task<int> LastIdByUser(string username, bool local = false)
        {
            var last = await Database.PolledDb.Table<TransactionReceipt>().Where(i => i.UserGuid == username).OrderByDescending(i => i.Id).FirstOrDefaultAsync().ConfigureAwait(false);
            return last?.Id ?? 0;
        }

        /// <summary>
        /// Counts by user.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="local">The local.</param>
        /// <returns>Task&lt;System.Int32&gt;.</returns>
        public async Task<int> CountByUser(string username, bool local = false)
        {
            return await Database.PolledDb.Table<TransactionReceipt>().Where(i => i.UserGuid == username).CountAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the by user.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="local">The local.</param>
        /// <returns>Task&lt;IEnumerable&lt;TransactionReceipt&gt;&gt;.</returns>
        public async Task<IEnumerable<TransactionReceipt>> GetByUser(string username, bool local = false)
        {
            return await Database.PolledDb.Table<TransactionReceipt>().Where(i => i.UserGuid == username).ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the by identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="local">The local.</param>
        /// <returns>Task&lt;TransactionReceipt&gt;.</returns>
        public async Task<TransactionReceipt> GetById(int id, bool local = false)
        {
            return await Database.PolledDb.FindAsync<TransactionReceipt>(id).ConfigureAwait(false);
        }
    }
}

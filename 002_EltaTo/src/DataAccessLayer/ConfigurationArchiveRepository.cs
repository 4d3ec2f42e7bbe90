using System.Threading.Tasks;
using EltaTo.Models;

namespace EltaTo.DataAccessLayer
{
    /// <summary>
    /// Class ConfigurationArchiveRepository.
    /// </summary>
    public class ConfigurationArchiveRepository
    {
        /// <summary>
        /// Created on first read of Current and reused after that. The constructor is protected, so
        /// only this class or a subclass can create it.
        /// </summary>
        protected static ConfigurationArchiveRepository _repository;

        /// <summary>
        /// Gets the current repository instance.
        /// </summary>
        /// <value>The current.</value>
        public static ConfigurationArchiveRepository Current
        {
            get
            {
                if (_repository == null)
                    _repository = new ConfigurationArchiveRepository();

                return _repository;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        protected ConfigurationArchiveRepository()
        {
        }

        /// <summary>
        /// Saves the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>Task&lt;ConfigurationArchive&gt;.</returns>
        public async Task<ConfigurationArchive> Save(ConfigurationArchive item)
        {
            return await Database.PolledDb.SaveAsync(item).ConfigureAwait(false);
        }

        /// <summary>
        /// Lasts the identifier.
        /// </summary>
        /// <param name="local">The local.</param>
        /// <returns>Task&lt;System.Int32&gt;.</returns>
        public async Task<int> LastId(bool local = false)
        {
            var last = await Database.PolledDb.Table<ConfigurationArchive>().OrderByDescending(i => i.Id).FirstOrDefaultAsync().ConfigureAwait(false);
            return last?.Id ?? 0;
        }

        /// <summary>
        /// Gets the by identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="local">The local.</param>
        /// <returns>Task&lt;ConfigurationArchive&gt;.</returns>
        public async Task<ConfigurationArchive> GetById(int id, bool local = false)
        {
            return await Database.PolledDb.FindAsync<ConfigurationArchive>(id).ConfigureAwait(false);
        }
    }
}

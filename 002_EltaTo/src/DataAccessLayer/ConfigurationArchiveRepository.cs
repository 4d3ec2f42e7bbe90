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
            // Always completes with null.
            return null;
        }

        /// <summary>
        /// Lasts the identifier.
        /// </summary>
        /// <param name="local">The local.</param>
        /// <returns>Task&lt;System.Int32&gt;.</returns>
        public async Task<int> LastId(bool local = false)
        {
            // Always completes with -1, whatever the local flag.
            return -1;
        }

        /// <summary>
        /// Gets the by identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="local">The local.</param>
        /// <returns>Task&lt;ConfigurationArchive&gt;.</returns>
        public async Task<ConfigurationArchive> GetById(int id, bool local = false)
        {
            // Always completes with null for any id.
            return null;
        }
    }
}

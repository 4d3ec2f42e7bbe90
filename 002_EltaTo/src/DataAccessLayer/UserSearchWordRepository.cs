using System.Collections.Generic;
using System.Threading.Tasks;
using EltaTo.Constants;
using EltaTo.Models;

namespace EltaTo.DataAccessLayer
{
    /// <summary>
    /// User search repository
    /// </summary>
    public class UserSearchWordRepository
    {
        /// <summary>
        /// Created on first read of Current and reused after that. The constructor is protected, so
        /// only this class or a subclass can create it.
        /// </summary>
        protected static UserSearchWordRepository _repository;

        /// <summary>
        /// Repository - Singleton instance
        /// </summary>
        public static UserSearchWordRepository Current
        {
            get
            {
                if (_repository == null)
                    _repository = new UserSearchWordRepository();

                return _repository;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        protected UserSearchWordRepository()
        {
        }

        /// <summary>
        /// save
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public async Task<UserSearchWord> Save(UserSearchWord item)
        {
            // Always completes with null.
            return null;
        }

        /// <summary>
        /// Get last id by username
        /// </summary>
        /// <param name="username"></param>
        /// <param name="local"></param>
        /// <returns></returns>
        public async Task<int> LastIdByUser(string username, bool local = false)
        {
            // Always completes with -1, whatever the username or the local flag.
            return -1;
        }

        /// <summary>
        /// Get count by username
        /// </summary>
        /// <param name="username"></param>
        /// <param name="local"></param>
        /// <returns></returns>
        public async Task<int> CountByUser(string username, bool local = false)
        {
            // Always completes with -1, whatever the username or the local flag.
            return -1;
        }

        /// <summary>
        /// Get searches for a user
        /// </summary>
        /// <param name="username"></param>
        /// <param name="local"></param>
        /// <returns></returns>
        public async Task<IEnumerable<UserSearchWord>> GetByUser(string username, bool local = false)
        {
            // Always completes with null, not with an empty sequence, so callers must check for
            // null.
            return null;
        }

        /// <summary>
        /// Get search by id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="local"></param>
        /// <returns></returns>
        public async Task<UserSearchWord> GetById(int id, bool local = false)
        {
            // Always completes with null for any id.
            return null;
        }
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;
using static EltaTo.Constants;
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
            return await Database.PolledDb.SaveAsync(item).ConfigureAwait(false);
        }

        /// <summary>
        /// Get last id by username
        /// </summary>
        /// <param name="username"></param>
        /// <param name="local"></param>
        /// <returns></returns>
        public async Task<int> LastIdByUser(string username, bool local = false)
        {
            var last = await Database.PolledDb.Table<UserSearchWord>().Where(i => i.UserId == username).OrderByDescending(i => i.Id).FirstOrDefaultAsync().ConfigureAwait(false);
            return last?.Id ?? 0;
        }

        /// <summary>
        /// Get count by username
        /// </summary>
        /// <param name="username"></param>
        /// <param name="local"></param>
        /// <returns></returns>
        public async Task<int> CountByUser(string username, bool local = false)
        {
            return await Database.PolledDb.Table<UserSearchWord>().Where(i => i.UserId == username).CountAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Get searches for a user
        /// </summary>
        /// <param name="username"></param>
        /// <param name="local"></param>
        /// <returns></returns>
        public async Task<IEnumerable<UserSearchWord>> GetByUser(string username, bool local = false)
        {
            return await Database.PolledDb.Table<UserSearchWord>().Where(i => i.UserId == username).ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Delete every saved search
        /// </summary>
        /// <returns>the number deleted</returns>
        public async Task<int> DeleteAll()
        {
            return await Database.PolledDb.DeleteAllAsync<UserSearchWord>().ConfigureAwait(false);
        }

        /// <summary>
        /// Get search by id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="local"></param>
        /// <returns></returns>
        public async Task<UserSearchWord> GetById(int id, bool local = false)
        {
            return await Database.PolledDb.FindAsync<UserSearchWord>(id).ConfigureAwait(false);
        }
    }
}

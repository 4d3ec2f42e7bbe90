/*
 * Stores a word that a user searched for as a SQLite row, with a use count and creation and change
 * times.
 */
using System;
using EltaTo.Interfaces;

using SQLite;

namespace EltaTo.Models
{
    [Preserve(AllMembers = true)]
    public class UserSearchWord : IBusinessEntity
    {
        #region Constructors
        public UserSearchWord() { }
        #endregion
        #region Public Properties

        /// <summary>
        /// SQLite assigns Id when the row is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// UserId and Word are both indexed, so rows can be looked up by user or by word.
        /// </summary>
        [Indexed]
        public string UserId { get; set; }

        [Indexed]
        public string Word { get; set; }

        /// <summary>
        /// The word, under the name the search list reads.
        /// </summary>
        [Ignore]
        public string Title => Word;

        public string Url { get; set; }

        public int Count { get; set; }

        public DateTime DateCreated { get; set; }
        
        public DateTime DateModified { get; set; }
        #endregion
    }
}

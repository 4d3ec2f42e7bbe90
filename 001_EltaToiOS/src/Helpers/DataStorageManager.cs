using System.Collections.Generic;
using EltaTo.iOS.Models;

namespace EltaTo.iOS.Helpers
{
    /// <summary>
    /// Keeps the tiles' books for the life of the process, one per tile id.
    /// </summary>
    public static class DataStorageManager
    {
        static readonly Dictionary<int, Book> _books = new Dictionary<int, Book>();

        /// <summary>
        /// The stored book of the tile, or a new one that is stored at once.
        /// </summary>
        public static Book GetBook(int id)
        {
            if (!_books.TryGetValue(id, out var book))
            {
                _books[id] = book = new Book { Id = id };
            }
            return book;
        }

        public static void InsertOrUpdateBook(Book book)
        {
            _books[book.Id] = book;
        }
    }
}

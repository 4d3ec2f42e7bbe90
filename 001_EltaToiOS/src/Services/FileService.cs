/*
 * Reads and writes whole text files under the user's Personal folder, with each path taken
 * relative to that folder. GetAsync returns an empty string and SaveAsync returns false on any
 * exception, so callers see failures only through those values. Initialize runs EnsureExists.
 */
using System;
using System.Threading.Tasks;

using Foundation;
using System.IO;
using System.Text;

using EltaTo.Interfaces;

namespace EltaTo.iOS.Services
{
	public partial class FileService : IFileService
	{
        #region Variables

        private static FileService _service = null;

        #endregion

        #region Constructor/Destructor

        protected FileService() { }

        #endregion

        #region Properties

        public static FileService Current
        {
            get { return _service ?? new FileService(); }
        }

        #endregion

        #region Initialization

        public void Initialize()
        {
            this.EnsureExists();
        }

        #endregion

        #region File System Methods

        public async Task<string> GetAsync(string path)
        {
            try
            {
                // Path.Combine returns the second part unchanged when it is absolute, so an
                // absolute path is used as given.
                string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), path);

                async Task<string> Ta()
                {
                    // OpenOrCreate creates a missing file, so a first read returns an empty string
                    // and leaves an empty file behind.
                    using (FileStream stream = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    using (TextReader reader = new StreamReader(stream))
                    {
                        return await reader.ReadToEndAsync();
                    }
                };

                return await Ta();
            }
            catch (Exception ex)
            {
                // Any exception from the path or the read is turned into an empty string, the same
                // result as an empty file.
                return await Task.FromResult<string>("");
            }
        }

        public async Task<bool> SaveAsync(string content, string path)
        {
            try
            {
                string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), path);

                async Task<bool> Ta()
                {
                    // FileMode.Create truncates an existing file, so the new content replaces it
                    // whole.
                    using (FileStream stream = new FileStream(filePath, FileMode.Create))
                    using (StreamWriter writer = new StreamWriter(stream, Encoding.UTF8, 4096))
                    {
                        // Encoding.UTF8 makes the writer emit a byte-order mark first. Buffered
                        // text is flushed when the writer is disposed after the return value is
                        // set, and a failure there also ends in false.
                        await writer.WriteAsync(content).ConfigureAwait(false);
                        return await Task.FromResult<bool>(true);
                    }
                };

                return await Ta();
            }
            catch (Exception ex)
            {
                return await Task.FromResult<bool>(false);
            }
        }

        #endregion
    }
}

/*
 * Keeps one saved configuration as a SQLite row: a JSON string with an indexed version number and
 * a creation time, plus methods that hand the row to the shared database object to update or
 * delete it.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json;

using SQLite;

using EltaTo.Interfaces;

namespace EltaTo.Models
{
    [Preserve(AllMembers = true)]
    public class ConfigurationArchive : IBusinessEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { set; get; }

        [Indexed]
        public int ConfigVersion { set; get; }

        public string ConfigJson { set; get; }

        public DateTime DateCreated { set; get; }

        public async Task<int> UpdateSelfAsync()
        {
            return await Database.PolledDb.UpdateConfigurationArchiveAsync(this).ConfigureAwait(false);
        }

        public async Task<int> RemoveSelfAsync()
        {
            // Removal goes by Id alone, so only the key assigned on insert picks the row and no
            // other field is consulted.
            return await Database.PolledDb.RemoveConfigurationArchiveWithIDAsync(this.Id).ConfigureAwait(false);
        }
    }
}

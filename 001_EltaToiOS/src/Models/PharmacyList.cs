using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace EltaTo.Models
{
    /// <summary>
    /// A pharmacy search response as the discount card reads it.
    /// </summary>
    public class PharmacyList
    {
        public List<Location> pharmacies;

        public int total_available;
    }

    public static class PharmacySearchResponseExtension
    {
        static readonly ConditionalWeakTable<PharmacySearchResponse, PharmacyList> _lists = new ConditionalWeakTable<PharmacySearchResponse, PharmacyList>();

        extension(PharmacySearchResponse searchResponse)
        {
            /// <summary>
            /// The response's pharmacies, in its order (nearest first).
            /// </summary>
            public PharmacyList response => _lists.GetValue(searchResponse, r => new PharmacyList
            {
                pharmacies = (r.Results ?? new List<PharmacySearchResult>()).Select(p => new Location(p)).ToList(),
                total_available = r.Results?.Count ?? 0
            });
        }
    }
}

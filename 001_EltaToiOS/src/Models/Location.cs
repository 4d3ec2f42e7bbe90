using System;
using System.Collections.Generic;
using System.Globalization;
using CoreLocation;
using Newtonsoft.Json;
using static EltaTo.Settings;

namespace EltaTo.Models
{
    /// <summary>
    /// A place on the map: a stored search location (kept with the time it was made, so it can
    /// expire) or a pharmacy from the search.
    /// </summary>
    public class Location
    {
        /// <summary>
        /// How long a location stored under a key stays usable; keys not listed never expire.
        /// </summary>
        static readonly Dictionary<string, TimeSpan> _lifetimes = new Dictionary<string, TimeSpan>
        {
            { SettingsKeys.LocationKey, TimeSpan.FromHours(24) }
        };

        public Location()
        {
        }

        public Location(CLLocationCoordinate2D coordinates)
        {
            Coordinates = coordinates;
        }

        /// <summary>
        /// From "latitude,longitude".
        /// </summary>
        public Location(string latitudeLongitude)
        {
            var parts = latitudeLongitude.Split(',');
            Coordinates = new CLLocationCoordinate2D(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }

        public Location(PharmacySearchResult pharmacy) : this(new CLLocationCoordinate2D(pharmacy.Latitude, pharmacy.Longitude))
        {
            Name = pharmacy.Name;
            Pharmacy = pharmacy;
        }

        public CLLocationCoordinate2D Coordinates { get; set; }

        /// <summary>
        /// The pharmacy's name, or the postcode that found a stored location.
        /// </summary>
        public string Name { get; set; }

        public DateTime Created { get; set; } = DateTime.UtcNow;

        [JsonIgnore]
        public PharmacySearchResult Pharmacy { get; }

        public bool HasExpired(string settingsKey)
        {
            return _lifetimes.TryGetValue(settingsKey, out var lifetime) && DateTime.UtcNow - Created > lifetime;
        }
    }
}

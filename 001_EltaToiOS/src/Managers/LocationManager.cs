using System.Threading.Tasks;
using CoreLocation;
using EltaTo.Models;

namespace EltaTo.iOS.Managers
{
    /// <summary>
    /// The device's location, and the places that postcodes name.
    /// </summary>
    public class LocationManager
    {
        /// <summary>
        /// The server finds a postcode's place by itself, so the map centre and area do not narrow
        /// the lookup.
        /// </summary>
        public LocationManager(CLLocationCoordinate2D center, GeoPoint area)
        {
        }

        /// <summary>
        /// Whether the app may use the device's location.
        /// </summary>
        public static bool IsLocationEnabled()
        {
            var status = CLLocationManager.Status;
            return CLLocationManager.LocationServicesEnabled && (status == CLAuthorizationStatus.AuthorizedWhenInUse || status == CLAuthorizationStatus.AuthorizedAlways);
        }

        /// <summary>
        /// The device's position, or null when location use is off or there is no fix.
        /// </summary>
        public static GeoPoint Location()
        {
            var location = IsLocationEnabled() ? new CLLocationManager().Location : null;
            return location == null ? null : (GeoPoint)location.Coordinate;
        }

        /// <summary>
        /// The centre of the postcode's area through the pharmacy search by zip, or null when the
        /// postcode is not a number or the server does not know it.
        /// </summary>
        public async Task<GeoPoint> SearchLocation(string postCode)
        {
            if (!int.TryParse(postCode?.Trim(), out var zip))
                return null;

            var response = new PharmacySearchResponse(await WebApi.Pharmacy.Zip(zip));
            if (!response.IsValid)
                return null;

            var location = response.Location;
            return new CLLocationCoordinate2D(location.Latitude, location.Longitude);
        }
    }

    /// <summary>
    /// A coordinate that may be missing (null), as the device's location may be.
    /// </summary>
    public class GeoPoint
    {
        public GeoPoint(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public static implicit operator GeoPoint(CLLocationCoordinate2D coordinate) => new GeoPoint(coordinate.Latitude, coordinate.Longitude);

        public static implicit operator CLLocationCoordinate2D(GeoPoint point) => new CLLocationCoordinate2D(point.Latitude, point.Longitude);

        public static implicit operator CLLocationCoordinate2D?(GeoPoint point) => point == null ? (CLLocationCoordinate2D?)null : new CLLocationCoordinate2D(point.Latitude, point.Longitude);
    }
}

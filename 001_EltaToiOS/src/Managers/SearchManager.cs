using System.Threading;
using System.Threading.Tasks;
using CoreLocation;
using EltaTo.Models;
using EltaTo.WebApi;

namespace EltaTo.iOS.Managers
{
    /// <summary>
    /// The pharmacy search of the discount card: its default centre and its last response.
    /// </summary>
    public static class SearchManager
    {
        /// <summary>
        /// The centre searched when there is no location (Chicago).
        /// </summary>
        public static double cDefaultLatitude = 41.8781;
        public static double cDefaultLongitude = -87.6298;

        public static PharmacySearchResponse SearchResponse { get; private set; }

        /// <summary>
        /// Pharmacies within DIAMETER_KM of the coordinate, nearest first; the response is kept as
        /// the last one.
        /// </summary>
        public static async Task<PharmacySearchResponse> Search(CLLocationCoordinate2D coord)
        {
            var url = UrlBuilder.Pharmacy(coord.Latitude, coord.Longitude) + "&radius=" + DiscountCardViewController.DIAMETER_KM;
            return SearchResponse = new PharmacySearchResponse(await WebApi.Pharmacy.Result(url, CancellationToken.None));
        }
    }
}

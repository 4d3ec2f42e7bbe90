using System;
using System.Collections.Generic;
using System.Globalization;
using MapKit;
using EltaTo.ViewModels;

namespace EltaTo.iOS.Models.MedicalDirectory
{
    /// <summary>
    /// A medical-directory place's pin, with the card numbers that the place takes.
    /// </summary>
    public class MKPointAnnotation1 : MKPointAnnotation
    {
        public string PlaceID { get; set; }
        public IEnumerable<RxGroup> RxGroup { get; set; }
        public IEnumerable<BinPcn> BinPcn { get; set; }
    }

    public class RxGroup
    {
        public string Group { get; set; }
    }

    public class BinPcn
    {
        public string Bin { get; set; }
        public string Pcn { get; set; }
    }

    /// <summary>
    /// The user's last position on the map and the dates of the directory's data.
    /// </summary>
    public static class PharmacyLocationsManager
    {
        public static double Latitude { get; set; }
        public static double Longitude { get; set; }

        /// <summary>
        /// The month and year of the reference date, e.g. "March 2024".
        /// </summary>
        public static string GetDate(DateModel date, DateTime reference)
        {
            return reference.ToString("MMMM yyyy", CultureInfo.InvariantCulture);
        }
    }
}

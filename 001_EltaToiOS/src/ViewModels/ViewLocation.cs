using System;
using CoreLocation;
using EltaTo.iOS.Models.MedicalDirectory;

namespace EltaTo.ViewModels
{
    /// <summary>
    /// A tapped place of the medical directory, as its details screen shows it.
    /// </summary>
    public class ViewLocation
    {
        public CLLocationCoordinate2D Coordinate { get; set; }
        public string PlaceId { get; set; }
        public string PlaceName { get; set; }
        public string VicinityAddress { get; set; }
        public string Directions { get; set; }
        public RxGroup RxGroup { get; set; }
        public BinPcn BinPcn { get; set; }
        public string MonthYear { get; set; }
        public string DateLastUpdated { get; set; }
    }

    /// <summary>
    /// A date of the medical directory's data.
    /// </summary>
    public class DateModel
    {
        public DateTime DateAndTime { get; set; }
    }
}

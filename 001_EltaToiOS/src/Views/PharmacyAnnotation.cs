using CoreLocation;
using MapKit;
using EltaTo.Models;

namespace EltaTo.iOS.Views
{
	public partial class MapAnnotation
	{
		protected CLLocationCoordinate2D _coordinate;

		protected MapAnnotation()
		{
		}

		public override CLLocationCoordinate2D Coordinate => _coordinate;
	}

	public partial class PositionAnnotation
	{
		/// <summary>
		/// The searched position: the stored location, the device's or the default centre.
		/// </summary>
		public PositionAnnotation(Location location)
			: this(location.Coordinates.Latitude, location.Coordinates.Longitude)
		{
		}
	}

	/// <summary>
	/// A pharmacy's pin: its name and address.
	/// </summary>
	public class PharmacyAnnotation : MapAnnotation
	{
		public PharmacyAnnotation(Location location)
			: base(location.Coordinates.Latitude, location.Coordinates.Longitude, location.Name, location.Pharmacy?.Address, 0)
		{
		}
	}

	/// <summary>
	/// The view of a pharmacy's pin.
	/// </summary>
	public class MapAnnotationView : MKAnnotationView
	{
		public MapAnnotationView(MapAnnotation annotation)
			: base(annotation, "Pharmacy")
		{
			Image = UIKit.UIImage.FromBundle("icon-pin");
		}
	}
}

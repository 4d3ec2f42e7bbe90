// Plain stand-in of Apple's CoreLocation for running EltaTo off-device: the device's location is unknown unless a test or the
// screen console's location command sets it.
using System;
using Foundation;

namespace CoreLocation
{
	public struct CLLocationCoordinate2D
	{
		public double Latitude;
		public double Longitude;

		public CLLocationCoordinate2D(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

		public override string ToString() => $"({Latitude},{Longitude})";
	}

	public class CLLocation : NSObject
	{
		public CLLocation(double latitude, double longitude) { Coordinate = new CLLocationCoordinate2D(latitude, longitude); }

		public CLLocationCoordinate2D Coordinate { get; }
	}

	public enum CLAuthorizationStatus { NotDetermined, Restricted, Denied, AuthorizedAlways, AuthorizedWhenInUse }

	/// <summary>The location comes from <see cref="DeviceLocation"/>: while it is null the device has no fix and
	/// location use counts as denied; once set, as allowed while in use.</summary>
	public class CLLocationManager : NSObject
	{
		public static CLLocation DeviceLocation { get; set; }

		public static bool LocationServicesEnabled => true;
		public static CLAuthorizationStatus Status => DeviceLocation != null ? CLAuthorizationStatus.AuthorizedWhenInUse : CLAuthorizationStatus.Denied;

		public CLAuthorizationStatus AuthorizationStatus => Status;
		public CLLocation Location => DeviceLocation;

		/// <summary>No one answers the prompt: the status stays as <see cref="Status"/> says.</summary>
		public void RequestWhenInUseAuthorization() { }
	}
}

// Plain stand-in of Apple's MapKit for running EltaTo off-device: a map keeps its region and pins and calls its delegate, draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using CoreLocation;
using Foundation;
using UIKit;

namespace MapKit
{
	public enum MKMapType { Standard, Satellite, Hybrid }

	public interface IMKAnnotation
	{
		CLLocationCoordinate2D Coordinate { get; }
	}

	public abstract class MKAnnotation : NSObject, IMKAnnotation
	{
		protected MKAnnotation() { }

		public abstract CLLocationCoordinate2D Coordinate { get; }
		public virtual string Title => null;
		public virtual string Subtitle => null;
		public virtual void SetCoordinate(CLLocationCoordinate2D value) { }
	}

	public class MKPointAnnotation : NSObject, IMKAnnotation
	{
		public CLLocationCoordinate2D Coordinate { get; set; }
		public string Title { get; set; }
		public string Subtitle { get; set; }
	}

	public class MKUserLocation : NSObject, IMKAnnotation
	{
		internal MKUserLocation(CLLocation location) { Location = location; }
		public CLLocation Location { get; }
		public CLLocationCoordinate2D Coordinate => Location?.Coordinate ?? default;
	}

	public struct MKCoordinateSpan
	{
		public double LatitudeDelta;
		public double LongitudeDelta;

		public MKCoordinateSpan(double latitudeDelta, double longitudeDelta) { LatitudeDelta = latitudeDelta; LongitudeDelta = longitudeDelta; }
	}

	public struct MKCoordinateRegion
	{
		public CLLocationCoordinate2D Center;
		public MKCoordinateSpan Span;

		public MKCoordinateRegion(CLLocationCoordinate2D center, MKCoordinateSpan span) { Center = center; Span = span; }
	}

	public class MKAnnotationView : UIView
	{
		public MKAnnotationView() { }
		public MKAnnotationView(IMKAnnotation annotation, string reuseIdentifier) { Annotation = annotation; ReuseIdentifier = reuseIdentifier; }
		public MKAnnotationView(IntPtr handle) : base(handle) { }

		public IMKAnnotation Annotation { get; set; }
		public string ReuseIdentifier { get; }
		public UIImage Image { get; set; }
	}

	public class MKMapViewChangeEventArgs : EventArgs
	{
		public MKMapViewChangeEventArgs(bool animated) { Animated = animated; }
		public bool Animated { get; }
	}

	public delegate MKAnnotationView MKMapViewAnnotation(MKMapView mapView, IMKAnnotation annotation);

	public class MKMapViewDelegate : NSObject
	{
		public virtual void DidUpdateUserLocation(MKMapView mapView, MKUserLocation userLocation) { }
		public virtual void DidSelectAnnotationView(MKMapView mapView, MKAnnotationView view) { }
		public virtual void DidDeselectAnnotationView(MKMapView mapView, MKAnnotationView view) { }
		public virtual void RegionChanged(MKMapView mapView, bool animated) { }
		public virtual MKAnnotationView GetViewForAnnotation(MKMapView mapView, IMKAnnotation annotation) => null;
	}

	/// <summary>As in Xamarin, the events and <see cref="GetViewForAnnotation"/> work only while no <see cref="Delegate"/> is set:
	/// setting one replaces them.</summary>
	public class MKMapView : UIView
	{
		readonly List<IMKAnnotation> _annotations = new List<IMKAnnotation>();
		readonly List<IMKAnnotation> _selected = new List<IMKAnnotation>();
		MKMapViewDelegate _delegate;
		bool _showsUserLocation;

		public MKMapView() { }
		public MKMapView(CGRect frame) : base(frame) { }

		public MKMapType MapType { get; set; }
		public MKCoordinateRegion Region { get; set; } = new MKCoordinateRegion(default, new MKCoordinateSpan(180, 360));
		public CLLocationCoordinate2D CenterCoordinate { get => Region.Center; set => SetRegion(new MKCoordinateRegion(value, Region.Span), false); }
		public IMKAnnotation[] Annotations => _annotations.ToArray();
		public IMKAnnotation[] SelectedAnnotations => _selected.ToArray();
		public MKUserLocation UserLocation => new MKUserLocation(CLLocationManager.DeviceLocation);
		public MKMapViewAnnotation GetViewForAnnotation { get; set; }

		public event EventHandler<MKMapViewChangeEventArgs> RegionChanged;

		public bool ShowsUserLocation
		{
			get => _showsUserLocation;
			set { _showsUserLocation = value; ReportUserLocation(); }
		}

		public MKMapViewDelegate Delegate
		{
			get => _delegate;
			set { _delegate = value; ReportUserLocation(); }
		}

		/// <summary>
		/// The delegate hears of the user location only here, at once, when ShowsUserLocation or
		/// Delegate is set, so later changes to CLLocationManager.DeviceLocation reach no one.
		/// MapKit instead calls DidUpdateUserLocation asynchronously and again as the device moves.
		/// </summary>
		void ReportUserLocation()
		{
			if (_showsUserLocation && _delegate != null && CLLocationManager.DeviceLocation != null)
				_delegate.DidUpdateUserLocation(this, UserLocation);
		}

		public void SetRegion(MKCoordinateRegion region, bool animated)
		{
			// The region is kept exactly as given, whereas MapKit adjusts a region set this way to
			// fit the view's aspect ratio.
			Region = region;
			if (_delegate != null)
				_delegate.RegionChanged(this, animated);
			else
				RegionChanged?.Invoke(this, new MKMapViewChangeEventArgs(animated));
		}

		public void AddAnnotation(IMKAnnotation annotation) => _annotations.Add(annotation);

		public void RemoveAnnotations(params IMKAnnotation[] annotations)
		{
			foreach (var a in annotations)
			{
				_annotations.Remove(a);
				_selected.Remove(a);
			}
		}

		/// <summary>
		/// A new view is made on each call, even for a pin that is not on screen; MapKit gives back
		/// only a view it is showing, else null.
		/// </summary>
		public MKAnnotationView ViewForAnnotation(IMKAnnotation annotation) =>
			(_delegate != null ? _delegate.GetViewForAnnotation(this, annotation) : GetViewForAnnotation?.Invoke(this, annotation))
			?? new MKAnnotationView(annotation, null);

		/// <summary>Selects a pin (as a tap on it does) and tells the delegate.</summary>
		public void SelectAnnotation(IMKAnnotation annotation, bool animated)
		{
			if (annotation == null || !_annotations.Contains(annotation))
				return;
			_selected.Clear();
			_selected.Add(annotation);
			_delegate?.DidSelectAnnotationView(this, ViewForAnnotation(annotation));
		}

		public void DeselectAnnotation(IMKAnnotation annotation, bool animated)
		{
			if (annotation != null && _selected.Remove(annotation))
				_delegate?.DidDeselectAnnotationView(this, ViewForAnnotation(annotation));
		}
	}
}

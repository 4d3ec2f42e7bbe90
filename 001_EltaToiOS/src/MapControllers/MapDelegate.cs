/*
 * Map view delegate for a DiscountCardViewController. It copies the user's coordinates into the
 * static Latitude and Longitude of PharmacyLocationsManager. A tap on an MKPointAnnotation1 pin is
 * turned into a ViewLocation that the controller loads. Any change of the map region closes the
 * current selection.
 */
using System;
using System.Linq;
using Foundation;
using MapKit;
using EltaTo.Managers;
using CoreLocation;
using EltaTo.ViewModels;
using EltaTo.iOS.Models.MedicalDirectory;

namespace EltaTo.iOS.MapControllers
{
    public class MapDelegate : MKMapViewDelegate
    {
        protected string AnnotationIdentifier = "Annotation";
        protected string LocationIdentifier = "Location";

        private DiscountCardViewController _viewController;

        public MapDelegate(DiscountCardViewController viewController)
        {
            _viewController = viewController;
        }

        public override void DidUpdateUserLocation(MKMapView mapView, MKUserLocation userLocation)
        {
            // Each update overwrites the shared static coordinates, so anyone reading them later
            // sees only the latest fix.
            PharmacyLocationsManager.Latitude = userLocation.Location.Coordinate.Latitude;
            PharmacyLocationsManager.Longitude = userLocation.Location.Coordinate.Longitude;
        }

        public override void DidSelectAnnotationView(MKMapView mapView, MKAnnotationView annotationView)
        {
            if (!(annotationView.Annotation is MKUserLocation))
            {
                var annotation = annotationView.Annotation as MKPointAnnotation;
                // The exact-type check admits only MKPointAnnotation1 pins, not plain
                // MKPointAnnotation or its other subclasses; a tap on any other annotation does
                // nothing.
                if (annotation != null && annotation.GetType().Equals(typeof(MKPointAnnotation1)))
                {
                    var newAnnotation = annotation as MKPointAnnotation1;
                    var monthYear = PharmacyLocationsManager.GetDate(_viewController._date, DateTime.Today.Date);
                    var lastUpdated = PharmacyLocationsManager.GetDate(_viewController._date, _viewController._date.DateAndTime.Date);
                    // Only the last RxGroup and BinPcn entries are passed on, and an empty list
                    // gives null. Both dates come from GetDate on the controller's _date, once
                    // with today's date and once with that date's own day.
                    ViewLocation viewLocation = new ViewLocation()
                    {
                        Coordinate = new CLLocationCoordinate2D(newAnnotation.Coordinate.Latitude, newAnnotation.Coordinate.Longitude),
                        PlaceId = newAnnotation.PlaceID,
                        PlaceName = newAnnotation.Title,
                        VicinityAddress = newAnnotation.Subtitle,
                        RxGroup = newAnnotation.RxGroup.LastOrDefault<RxGroup>(),
                        BinPcn = newAnnotation.BinPcn.LastOrDefault<BinPcn>(),
                        MonthYear = monthYear,
                        DateLastUpdated = lastUpdated,
                        Directions = "Directions"
                    };
                    // Deselecting before loading means the same pin can be tapped again, since
                    // MapKit reports a selection only for a view that is not already selected.
                    _viewController.MapView.DeselectAnnotation(annotation, true);
                    _viewController.LoadDataAfterMapIsLoaded(viewLocation);
                }
            }
        }

        public override void RegionChanged(MKMapView mapView, bool animated)
        {
            // Any region change, whether a pan, a zoom or a move made in code, closes the most
            // recent selection.
            if (mapView.SelectedAnnotations != null)
            {
                mapView.DeselectAnnotation(mapView.SelectedAnnotations.LastOrDefault<IMKAnnotation>(), true);
            }
        }
    }
}

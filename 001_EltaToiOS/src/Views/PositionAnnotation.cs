/*
 * A map annotation for one position; its coordinate is set only at construction, and SetCoordinate
 * ignores updates.
 */
using CoreLocation;
using MapKit;

namespace EltaTo.iOS.Views
{
		public partial class PositionAnnotation : MapAnnotation
		{
		    public override void SetCoordinate (CLLocationCoordinate2D value)
		    {}
			
		    public PositionAnnotation (double latitude, double longitude) 
				: base ()
		    {
		        _coordinate = new CLLocationCoordinate2D (latitude, longitude);
            }
       }
		
}

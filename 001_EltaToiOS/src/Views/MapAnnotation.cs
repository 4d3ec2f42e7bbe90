/*
 * A map annotation whose title, subtitle, index and coordinate are set in the constructor.
 * SetCoordinate is overridden with an empty body, so calls to it leave the coordinate unchanged.
 */
using System;
using CoreLocation;
using MapKit;

namespace EltaTo.iOS.Views
{
		public partial class MapAnnotation : MKAnnotation
		{
			string _title;
			string _subtitle;
            int _index;
						
			public override void SetCoordinate (CLLocationCoordinate2D value)
			{}
			
			public override string Title  {
				get { return _title; }
			}
		
		    public override string Subtitle {
		       get { return _subtitle; }
		    }
		    
		    /// <summary>
		    /// Returns the index passed to the constructor.
		    /// </summary>
		    public int Index {
		        get { return _index; }
		    }
		
		    public MapAnnotation (double latitude, double longitude, string title, string subtitle, int index) 
				: base ()
		    {
				_title = title;
		        _subtitle = subtitle;
                _index = index;
                _coordinate = new CLLocationCoordinate2D (latitude, longitude);
            }
       }
		
}

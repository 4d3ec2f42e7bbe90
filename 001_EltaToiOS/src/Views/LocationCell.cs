/*
 * A table cell for one pharmacy search result: name, address, distance in miles, a formatted phone
 * button and a Directions button. UpdateData stores the row index and fills the cell. Each button
 * tap raises PhoneButtonCallBack or DirectionButtonCallBack with that index and the tapped button,
 * so the owner can tell which row acted. LayoutSubviews places everything by frame from the main
 * screen's width and keeps a 100 pt distance column on the right. Dispose sets IsDisposed first,
 * so later updates return early.
 */
using System;
using UIKit;
using CoreGraphics;
using static EltaTo.Settings;
using Foundation;
using EltaTo.Models;
using EltaTo.Utilities;
using System.Text;

namespace EltaTo.iOS.Views
{
	[Register ("LocationCell")]
	public class LocationCell : UITableViewCell
	{
        private UILabel _title;
        private UILabel _address;
        private UILabel _distance;
        private UIButton _phoneNumber;
        private UIButton _direction;
        /// <summary>
        /// The distance text, formatted to one decimal with " mi".
        /// </summary>
        private string _distanceDescription;
        public delegate void LinkButtonCallbackDelegate (int position, UIButton buttonItem);
        public event LinkButtonCallbackDelegate PhoneButtonCallBack;
        public event LinkButtonCallbackDelegate DirectionButtonCallBack;
        public static readonly NSString CellId = new NSString ("LocationCell");
        /// <summary>
        /// Set by UpdateData; it stays 0 until the first update.
        /// </summary>
        int Index { set; get; }

        [Preserve(Conditional = true)]
        public LocationCell(IntPtr ptr) : base(ptr)
		{
            if (IsDisposed)
                return;

            _title = new UILabel()
            {
	            Font = UIFont.PreferredHeadline,
                TextColor = UIColor.Black,
                Lines = 0,
                LineBreakMode = UILineBreakMode.WordWrap,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            _address = new UILabel()
            {
	            Font = UIFont.PreferredBody,
                TextColor = UIColor.FromRGB (126, 126, 126),
                Lines = 0,
                LineBreakMode = UILineBreakMode.WordWrap,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            _distance = new UILabel()
            {
                Text = "",
                Font = UIFont.PreferredBody,
                TextColor = UIColor.Black,
                TextAlignment = UITextAlignment.Right,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Lines = 0,
                LineBreakMode = UILineBreakMode.WordWrap
            };

            _distanceDescription = "";
            
            _phoneNumber = new UIButton(UIButtonType.System) { 
	            Font = UIFont.PreferredBody, 
	            TranslatesAutoresizingMaskIntoConstraints = false 
            };
            _phoneNumber.SetTitleColor(UIColor.FromRGB(14, 149, 178), UIControlState.Normal);
            // Subscribed once here, so a reused cell keeps one handler per button.
            _phoneNumber.TouchUpInside += PhoneNumber_TouchUpInside;
            
            _direction = new UIButton(UIButtonType.System) { 
	            Font = UIFont.PreferredBody, 
	            TranslatesAutoresizingMaskIntoConstraints = false 
            };
            _direction.SetTitleColor(UIColor.FromRGB(14, 149, 178), UIControlState.Normal);
            _direction.TouchUpInside += Direction_TouchUpInside;

            SelectionStyle = UITableViewCellSelectionStyle.Default;
            BackgroundColor = UIColor.White;

            AddSubviews(new UIView[] { _title, _address, _distance, _phoneNumber, _direction});
        }

        private void Direction_TouchUpInside(object sender, EventArgs e)
        {
            // Sends the row index from the last UpdateData; with no subscriber nothing happens.
            DirectionButtonCallBack?.Invoke(Index, _direction);
        }

        private void PhoneNumber_TouchUpInside(object sender, EventArgs e)
        {
            PhoneButtonCallBack?.Invoke(Index, _phoneNumber);
        }

        public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			
            TranslatesAutoresizingMaskIntoConstraints = true;
            
            var margin = 15;
            var padding = 5;
            var phoneHeight = 16;
            var directionHeight = 23;
            var distanceWidth = 100;

			// The buttons are fitted to their titles first, because the directions width sets the
			// phone width below.
			_phoneNumber.SizeToFit ();
			_direction.SizeToFit ();

			// A width set before SizeToFit lets the multi-line label wrap inside it; the frame is
			// then rebuilt at the fitted size. On a 375 pt screen the title and address get 375 -
			// 45 - 100 = 230 pt.
			_title.Frame = new CGRect (margin, 0, UIScreen.MainScreen.Bounds.Width - (margin*3) - distanceWidth, 0);
            _title.SizeToFit ();
			_title.Frame = new CGRect (margin, margin, _title.Bounds.Width, _title.Bounds.Height);

			_address.Frame = new CGRect (margin, _title.Frame.Bottom + padding, UIScreen.MainScreen.Bounds.Width - (margin*3) - distanceWidth, 0);
            _address.SizeToFit ();
			_address.Frame = new CGRect (margin, _title.Frame.Bottom + padding, _address.Bounds.Width, _address.Bounds.Height);

			// The distance column starts at 375 - 100 - 15 = 260 on a 375 pt screen, so its
			// right-aligned text ends 15 pt from the edge.
			_distance.Frame = new CGRect (UIScreen.MainScreen.Bounds.Width - distanceWidth - margin, margin, distanceWidth, 0);
            _distance.SizeToFit ();
            _distance.Frame = new CGRect (UIScreen.MainScreen.Bounds.Width - distanceWidth - margin, margin, distanceWidth, _distance.Bounds.Height);

			// The phone width is the screen width less 60 pt and less the directions width.
			// Directions starts 5 pt after the phone and is widened by 30 pt. Example: a 375 pt
			// screen with an 80 pt title puts the phone at 15 to 250 and directions at 255 to 365.
			_phoneNumber.Frame = new CGRect (margin, _address.Frame.Bottom + padding, UIScreen.MainScreen.Bounds.Width - (margin*4) - _direction.Bounds.Width, phoneHeight);
			_direction.Frame = new CGRect (_phoneNumber.Frame.Right + padding, _address.Frame.Bottom + padding, _direction.Bounds.Width + (margin*2), directionHeight);
		}
		
		public void UpdateData (PharmacySearchResult pharmacy, int index)
		{
            if (IsDisposed)
				return;
            if (pharmacy == null)
                return;
            Index = index;
            // One decimal place, so 3 becomes "3.0 mi" and 12.46 becomes "12.5 mi".
            _distanceDescription = string.Format("{0:0.0} mi", pharmacy.DistanceInMiles);
            _title.Text = pharmacy.Name;
            _address.Text = pharmacy.Address;
            _distance.Text = _distanceDescription;

            // Hides both phone and directions together. It is used for an empty phone, a phone
            // with too few digits, and an empty address; a reused cell shows both again first.
            _phoneNumber.Hidden = _direction.Hidden = false;
            Action hide = () =>
            {
                _phoneNumber.Hidden = true;
                _direction.Hidden = true;
            };
			if (pharmacy.Phone == "")
				hide();
			else
			{
        	    // Removes dashes, parentheses and spaces only; any other character stays and
        	    // counts toward the length check.
        	    var phone = pharmacy.Phone.ToCharArray ();
        	    var newPhone = new StringBuilder ();
        	    var isPhoneValid = false;
        	    foreach (var c in phone) {
        	        if (!c.Equals ('-') && !c.Equals ('(') && !c.Equals (')') && !c.Equals (' ')) {
        	            newPhone.Append (c);                    
        	        }
        	    }
        	    // check that we have an appropriate number of digits
        	    if (newPhone.Length >= 10) {
        	        // check for a country code
        	        if (newPhone.Length > 10) {
        	            // insert the parens & dash for US
        	            newPhone.Insert (newPhone.Length-10, '(');
        	            newPhone.Insert (newPhone.Length-7, ')');
        	            newPhone.Insert (newPhone.Length-7, ' ');
        	            newPhone.Insert (newPhone.Length-4, '-');
        	        } else {
        	            // insert the parens & dash for US w/o country code
        	            newPhone.Insert (newPhone.Length-10, '(');
        	            newPhone.Insert (newPhone.Length-7, ')');
        	            newPhone.Insert (newPhone.Length-7, ' ');
                        newPhone.Insert (newPhone.Length-4, '-');
                    }
        	        // flip check to true
                    isPhoneValid = true;
        	    }
        		// Fewer than 10 characters left after stripping hides both buttons.
        		if (isPhoneValid)
            		_phoneNumber.SetTitle(newPhone.ToString(), UIControlState.Normal);
        		else
        			hide();
			}

			// An empty address hides the phone button as well, even when the phone number was
			// valid.
			if (pharmacy.Address == "")
				hide();
			else
            	_direction.SetTitle ("Directions", UIControlState.Normal);

            // Reads out as "Name. Address".
            AccessibilityLabel = string.Format ("{0}. {1}", _title.Text, _address.Text);
            AccessibilityHint = "Double tap to show directions.";
		}

		bool IsDisposed { get; set; }

		protected override void Dispose (bool disposing)
		{
			// Set before the subviews are disposed.
			IsDisposed = true;
			if (disposing)
			{
				_title.Dispose ();
				_address.Dispose ();
				_distance.Dispose ();
				_phoneNumber.Dispose ();
				_direction.Dispose ();
			}

			base.Dispose (disposing);
		}
	}
}

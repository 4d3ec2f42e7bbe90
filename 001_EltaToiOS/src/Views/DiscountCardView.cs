/*
 * Shows a white card with a heading, four label and value rows (BIN, Rx PCN, Rx GRP, ID) and a
 * hidden address line, filled from RxManager's card information. LayoutSubviews places every
 * subview by frame. When RxManager returns no card it leaves the value frames alone and shrinks
 * the card to its 33 pt heading. ExpandButton is kept in the card's superview rather than inside
 * the card, so layout adds both views to the superview and places the button in superview
 * coordinates. PopulateDiscountCard shows a pharmacy, Reset goes back to the default heading, and
 * Destroy detaches both views.
 */
using CoreGraphics;
using EltaTo.Utilities;
using Foundation;
using MapKit;
using UIKit;
using EltaTo.Models;

namespace EltaTo.iOS.Views
{
	public class DiscountCardView : UIView
	{
		/// <summary>
		/// Public so the owner can attach handlers. It lives in the card's superview, never among
		/// the card's own subviews, so Destroy and Dispose handle it separately.
		/// </summary>
		[Preserve(Conditional = true)]
		public UIButton ExpandButton;
		private UILabel _labelBin;
		private UILabel _valueBin;
		private UILabel _labelRxPcn;
		private UILabel _valueRxPcn;
		private UILabel _labelRxGrp;
		private UILabel _valueRxGrp;
		private UILabel _labelId;
		private UILabel _valueId;
		private UILabel _labelDisclaimer;
		/// <summary>
		/// A label whose text is drawn 10 pt in from the left by its Insets.
		/// </summary>
		private PaddedLabel _heading;

		public DiscountCardView()
		{
			BackgroundColor = UIColor.White;

			AddSubviews(new[]
			{
				(_heading = new PaddedLabel { Text = "Discount Card", BackgroundColor = UIColor.FromRGB (240, 241, 243), Font = UIFont.FromName (AppConstants.FontHeavy, 15), Insets = new UIEdgeInsets (0, 10, 0, 0) }),
				(_labelBin = new UILabel { Text = "BIN", TextColor = UIColor.FromRGB (67, 67, 67), Font = UIFont.FromName (AppConstants.FontMedium, 15) }),
				(_valueBin = new UILabel { TextColor = UIColor.FromRGB (67, 67, 67), Font = UIFont.FromName (AppConstants.FontMedium, 15) }),
				(_labelRxPcn = new UILabel { Text = "Rx PCN", TextColor = UIColor.FromRGB (67, 67, 67), Font = UIFont.FromName (AppConstants.FontMedium, 15) }),
				(_valueRxPcn = new UILabel { TextColor = UIColor.FromRGB (67, 67, 67), Font = UIFont.FromName (AppConstants.FontMedium, 15) }),
				(_labelRxGrp = new UILabel { Text = "Rx GRP", TextColor = UIColor.FromRGB (67, 67, 67), Font = UIFont.FromName (AppConstants.FontMedium, 15) }),
				(_valueRxGrp = new UILabel { TextColor = UIColor.FromRGB (67, 67, 67), Font = UIFont.FromName (AppConstants.FontMedium, 15) }),
				(_labelId = new UILabel { Text = "ID", TextColor = UIColor.FromRGB (67, 67, 67), Font = UIFont.FromName (AppConstants.FontMedium, 15) }),
				(_valueId = new UILabel { TextColor = UIColor.FromRGB (67, 67, 67), Font = UIFont.FromName (AppConstants.FontMedium, 15) }),
				(_labelDisclaimer = new UILabel { Font = UIFont.FromName(AppConstants.FontLight, 13), TextColor = UIColor.FromRGB (145, 151, 161), Alpha = 0 })
			});

			ExpandButton = new UIButton(){
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			Superview?.AddSubview(ExpandButton);
			ExpandButton.WhenBackground(UIColor.Clear);
			ExpandButton.SetTitle("Hide", UIControlState.Normal);
			ExpandButton.Font = WebViewManager.Instance.GetCustomFont(WebViewManager.FontRegularItalic, 14);
			ExpandButton.SetTitleColor(UIColor.FromRGB(145, 151, 161), UIControlState.Normal);
			ExpandButton.TitleEdgeInsets = new UIEdgeInsets(0, 0, -2, 0);
			ExpandButton.ContentEdgeInsets = new UIEdgeInsets(0, 0, -2, 0);
		}

        public override void LayoutSubviews()
        {
			// Read again on every layout pass. A null result means there is no card, which leaves
			// the value frames as they were and picks the collapsed height below.
			var r = RxManager.Instance.GetCardInformation();

			// Runs on every layout. The card is added first and the button second, so the button
			// stays above the card in the superview's subview order.
			Superview?.Let(it => it.AddSubviews(new UIView[] { this, ExpandButton }));

			// The heading spans the full width at 33 pt; every row below is placed from its bottom
			// edge.
			_heading.Frame = new CGRect(0, 0, Frame.Width, 33);

			// Each label takes the left half. Its value starts 10 pt after the label and is 20 pt
			// narrower. Example: a 300 pt card gives the label x 10 and width 150, and the value x
			// 170 and width 130, ending at 300, the card's right edge.
			_labelBin.Frame = new CGRect(10, _heading.Frame.Bottom + 10, Frame.Width / 2, 18);
            if (r != null) _valueBin.Frame = new CGRect(_labelBin.Frame.Right + 10, _labelBin.Frame.Location.Y, _labelBin.Frame.Width - 20, 18);

			_labelRxPcn.Frame = new CGRect(10, _labelBin.Frame.Bottom + 10, Frame.Width / 2, 18);
            if (r != null) _valueRxPcn.Frame = new CGRect(_labelRxPcn.Frame.Right + 10, _labelRxPcn.Frame.Location.Y, _labelRxPcn.Frame.Width - 20, 18);

			_labelRxGrp.Frame = new CGRect(10, _labelRxPcn.Frame.Bottom + 10, Frame.Width / 2, 18);
            if (r != null) _valueRxGrp.Frame = new CGRect(_labelRxGrp.Frame.Right + 10, _labelRxGrp.Frame.Location.Y, _labelRxGrp.Frame.Width - 20, 18);

			_labelId.Frame = new CGRect(10, _labelRxGrp.Frame.Bottom + 10, Frame.Width / 2, 18);
            if (r != null) _valueId.Frame = new CGRect(_labelId.Frame.Right + 10, _labelId.Frame.Location.Y, _labelId.Frame.Width - 20, 18);

			// The address line spans the card with a 10 pt margin on each side.
			_labelDisclaimer.Frame = new CGRect(10, _labelId.Frame.Bottom + 10, Frame.Width - 20, 18);

			// The button is centred on the heading's bottom edge, so it straddles the heading and
			// the first row; it lives in the superview, so the card's origin is added.
			ExpandButton.Frame = new CGRect(0, 0, 40, 33);
			ExpandButton.Center = new CGPoint(Frame.X + Frame.Width / 2, Frame.Y + _heading.Frame.Bottom);

			// With a card the rows run from 43 to 173: four 18 pt rows and the address line, each
			// 10 pt below the one above. A height of 203 leaves 30 pt below them. Without a card
			// only the 33 pt heading remains.
			Frame = new CGRect(Frame.Location, new CGSize(Frame.Width, (r != null) ? 203 : 33));
        }

		/// <summary>
		/// The view of the position pin.
		/// </summary>
		public MKAnnotationView View { get; } = new MKAnnotationView();

		/// <summary>
		/// Shows the card for the pharmacy: its name as the heading, its address below the card's
		/// numbers.
		/// </summary>
		public void PopulateDiscountCard(Location model)
		{
			// Card values are fetched at call time. If there is no card, all four value texts
			// become null.
			var card = RxManager.Instance.GetCardInformation();
			_heading.Text = model.Name;
			_valueBin.Text = card?.Bin;
			_valueRxPcn.Text = card?.RxPcn;
			_valueRxGrp.Text = card?.RxGroup;
			_valueId.Text = card?.Id;
			_labelDisclaimer.Text = model.Pharmacy?.Address;
			// Shows the address line, which starts at alpha 0; Reset hides it again.
			_labelDisclaimer.Alpha = 1;
		}

		/// <summary>
		/// Back to the card with no pharmacy.
		/// </summary>
		public void Reset()
		{
			// Only the heading and the address visibility change; the four value texts keep what
			// they last showed.
			_heading.Text = "Discount Card";
			_labelDisclaimer.Alpha = 0;
		}

		public void Destroy ()
		{
            // The button sits in the superview, not inside the card, so removing the card alone
            // would leave it on screen.
            ExpandButton.RemoveFromSuperview();
            RemoveFromSuperview();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_labelBin.Dispose();
				_valueBin.Dispose();
				_labelRxPcn.Dispose();
				_valueRxPcn.Dispose();
				_labelRxGrp.Dispose();
				_valueRxGrp.Dispose();
				_labelId.Dispose();
				_valueId.Dispose();
				_labelDisclaimer.Dispose();
				_heading.Dispose();
				ExpandButton.Dispose();
			}
			base.Dispose(disposing);
		}
    }
}

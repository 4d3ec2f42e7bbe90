/*
 * A cell that offers one in-app purchase product: title, description, a hidden "Subscription
 * Expired" line and a rounded button. UpdateProductData fills the cell from the store product,
 * stores the product id and shows the price on the button. A tap passes that id and the button to
 * UpgradeCellCallBack. UpdatePurchaseData then restyles the button as Active or Renew for an
 * existing purchase, depending on whether the purchase is more than 365 days old. All frames are
 * set by hand from the main screen's width.
 */
using System;
using EltaTo.Utilities;
using Foundation;
using Plugin.InAppBilling;
using UIKit;

namespace EltaTo.iOS.Views 
{
	[Register ("UpgradeCell")]
    public class UpgradeCell : UITableViewCell
	{
		private UILabel _title; 
		private UILabel _description;
		private UILabel _expired;
        private UIButton _buttonView;
		private string _productId;
		public static readonly NSString CellId = new NSString("UpgradeCell");
		public delegate void UpgradeCellCallbackDelegate (string productId, UIButton buttonItem);
		public event UpgradeCellCallbackDelegate UpgradeCellCallBack;

        public UpgradeCell() : base(UITableViewCellStyle.Default, CellId.ToString()) 
		{
			var titleHeight = 19;
			var descriptionHeight = 16;
			var expiredHeight = 16;
			var buttonWidth = 70;
			var buttonHeight = 31;
			var leftPadding = 15;
			var rightPadding = 15;
			var topPadding = 18;
			var middlePadding = 14;
			var bottomPadding = 18;
            
			this.TranslatesAutoresizingMaskIntoConstraints = true;
            // The labels span the screen less the button and two 15 pt paddings: 375 - 70 - 30 =
            // 275 pt on a 375 pt screen.
            this._title = new UILabel() { 
				Frame = new CoreGraphics.CGRect(leftPadding, topPadding, UIScreen.MainScreen.Bounds.Width-buttonWidth-(rightPadding*2), titleHeight),
				Font = WebViewManager.Instance.GetBoldCustomFont(17),
				TextColor = UIColor.Black
			};
			this._description = new UILabel() { 
				Frame = new CoreGraphics.CGRect(leftPadding, 44, UIScreen.MainScreen.Bounds.Width-buttonWidth-(rightPadding*2), descriptionHeight),
				Font = WebViewManager.Instance.GetCustomFont(WebViewManager.FontMedium, 15),
				TextColor = UIColor.Black
			};
			this._expired = new UILabel() { 
				Frame = new CoreGraphics.CGRect(leftPadding, 78, UIScreen.MainScreen.Bounds.Width-buttonWidth-(rightPadding*2), expiredHeight),
				Font = WebViewManager.Instance.GetCustomFont(WebViewManager.FontMedium, 15),
				TextColor = UIColor.Black,
				Text = "Subscription Expired",
				Hidden = true
			};
			// The button is 70x31 at x 375 - 70 - 15 = 290 on a 375 pt screen, 15 pt from the
			// right edge.
			this._buttonView = new UIButton(UIButtonType.System){
				Frame = new CoreGraphics.CGRect(UIScreen.MainScreen.Bounds.Width-buttonWidth-rightPadding, 39, buttonWidth, buttonHeight),
				BackgroundColor = UIColor.FromRGB(211, 213, 217)
			};

            this._buttonView.WhenSurface(21);
			// Clipping to bounds lets the rounded corners cut the background colour.
			this._buttonView.Layer.MasksToBounds = true;

			this._buttonView.TouchUpInside += ButtonTouchUpInside;

            this.AddSubviews(new UIView[] { _title, _description, _expired, _buttonView });
        }

		private void ButtonTouchUpInside (object sender, EventArgs e)
		{
			// Sends the id stored by the last UpdateProductData; before that call the id is null.
			UpgradeCellCallBack(_productId, _buttonView);
        }

		protected override void Dispose (bool disposing)
		{
            if (disposing)
	        {
		        _title.Dispose();
		        _description.Dispose();
		        _expired.Dispose();
		        _buttonView.Dispose();
	        }
	        
			base.Dispose(disposing);
		}

        public override void LayoutSubviews()
        {
            base.LayoutSubviews();
        }

		public void UpdateProductData (InAppBillingProduct product)
		{
			_title.Text = product.Name;
			_description.Text = product.Description;
			_productId = product.ProductId;
			// Without a price, the title, description and id are still set, but the button keeps
			// its earlier title and frame.
			if (product.LocalizedPrice == null) return;
			// Strips ".00" wherever it occurs, so "$4.00" shows as "$4" while "$4.99" stays as it
			// is.
			_buttonView.SetTitle(product.LocalizedPrice.Replace(".00", ""), UIControlState.Normal);
			_buttonView.TitleLabel.Font = WebViewManager.Instance.GetBoldCustomFont(13);
			_buttonView.SetTitleColor(UIColor.White, UIControlState.Normal);

			// The button grows from 31 to 35 pt tall once a price is shown.
			_buttonView.Frame = new CoreGraphics.CGRect(UIScreen.MainScreen.Bounds.Width - 70 - 15, 39, 70, 35);

		}

		public void UpdatePurchaseData(InAppBillingPurchase purchase)
		{
			// Counts whole days, so a purchase of 366 days or more counts as old.
			if ((DateTime.Now - purchase.TransactionDateUtc).Days > 365)
			{
				_buttonView.SetTitle("Renew", UIControlState.Normal);
				_buttonView.BackgroundColor = purchase.AutoRenewing ? UIColor.FromRGB(19, 225, 232) : UIColor.FromRGB(199, 57, 67);
				// For an old purchase, the expired line appears only when the purchase does not
				// auto-renew.
				_expired.Hidden = purchase.AutoRenewing ? true : false;
			}
			else
			{
	            _buttonView.SetTitle("Active", UIControlState.Normal);
		        _buttonView.BackgroundColor = UIColor.FromRGB(43, 118, 4);
				_expired.Hidden = true;
			}
			// The rounding is applied again after the background change.
			_buttonView.WhenSurface(21);

			// One specific lifetime product id renames the title to "Lifetime PRO"; any other id
			// keeps the current title.
			_title.Text = purchase.ProductId == "com.fenvizo.rensaren.iap.upgrade.lifetime" ? "Lifetime PRO" : _title.Text;
			
			// Widens the button to a quarter of the screen plus 15. On a 375 pt screen it runs
			// from x 246.25 with width 108.75, ending at 355.
			_buttonView.Frame = new CoreGraphics.CGRect(UIScreen.MainScreen.Bounds.Width - UIScreen.MainScreen.Bounds.Width / 4 - 35, 39, (UIScreen.MainScreen.Bounds.Width / 4) + 15, 35);
		}
	}
}

/*
 * A collection tile for a WebApplication. A white rounded card holds the icon in the top half, a
 * wrapped label in the bottom half, and a small red dot in the top-right corner that shows only
 * for new apps. The WebApp setter fills the views, and LayoutSubviews sizes them from the content
 * view on each layout pass.
 */
using System;
using UIKit;
using CoreGraphics;

using EltaTo.iOS.Extensions;

namespace EltaTo.iOS.Views
{
    [Foundation.Register("TileCell")]
    class TileCell : UICollectionViewCell
    {
        #region Variables

        UILabel _label = null;
        UIImageView _imageView = null;

        UIView _newIcon = null;
        UIView _view = null;
        WebApplication _webApplication = null;

        #endregion

        #region Constructors

        /// <summary>
        /// The collection view makes the cell when it is dequeued; the card holds the icon, the
        /// name and the hidden "new" badge.
        /// </summary>
        public TileCell(IntPtr handle) : base(handle)
        {
            _view = new UIView { BackgroundColor = UIColor.White };
            _view.Layer.CornerRadius = 8;
            _imageView = new UIImageView();
            // Lines = 0 lets the name wrap onto as many lines as its frame allows.
            _label = new UILabel { Font = UIFont.SystemFontOfSize(13), TextColor = UIColor.Black, TextAlignment = UITextAlignment.Center, Lines = 0 };
            _newIcon = new UIView { BackgroundColor = UIColor.FromRGB(230, 60, 50), Hidden = true };
            // A 5-point radius on the 10 by 10 badge that LayoutSubviews sets makes it a circle.
            _newIcon.Layer.CornerRadius = 5;

            _view.AddSubviews(_imageView, _label, _newIcon);
            ContentView.AddSubview(_view);
        }

        #endregion

        #region Properties

        public WebApplication WebApp
        {
            set
            {
                _webApplication = value;

                // Hidden is set from IsNew on every assignment, so a reused tile loses a previous
                // app's badge.
                _newIcon.Hidden = !_webApplication.IsNew;
                _label.Text = _webApplication.CleanLabel;
                _imageView.Image = _webApplication.Image;
            }
        }
        public static readonly Foundation.NSString CellId = new Foundation.NSString("SC_TileCell");

        #endregion

        #region Overrides

        public override void LayoutSubviews()
        {
            base.LayoutSubviews();

            var size = ContentView.Bounds.Size;
            _view.Frame = ContentView.Bounds;
            // For example, a 100 by 120 tile gets the image at (0, 10, 100, 50), the label at (5,
            // 65, 90, 50) and the badge at (85, 5, 10, 10).
            _imageView.Frame = new CGRect(0, 10, size.Width, size.Height / 2 - 10);
            _label.Frame = new CGRect(5, size.Height / 2 + 5, size.Width - 10, size.Height / 2 - 10);
            _newIcon.Frame = new CGRect(size.Width - 15, 5, 10, 10);
        }

        protected override void Dispose(bool disposing)
        {
            // The view and app references are dropped before the base class disposes the cell.
            this._label = null;
            this._imageView = null;
            this._newIcon = null;
            this._view = null;
            this._webApplication = null;

            base.Dispose(disposing);
        }

        #endregion
    }
}

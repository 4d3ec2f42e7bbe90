using UIKit;
using CoreGraphics;

using Constants.UI;

namespace EltaTo.iOS.Views
{
    /// <summary>
    /// Registered as "TileCell" for storyboard or nib lookup; keep the string in step with the
    /// designer.
    /// </summary>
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

        #region Properties

        public WebApplication WebApp
        {
            // Setting WebApp refreshes the badge, label and image at once; the subviews must
            // already exist, and a null value throws.
            set
            {
                _webApplication = value;

                _newIcon.Hidden = !_webApplication.IsNew;
                _label.Text = _webApplication.Name;
                _imageView.Image = _webApplication.Image;
            }
        }
        public static readonly Foundation.NSString CellId = new Foundation.NSString("SC_TileCell");

        #endregion

        #region Overrides

        protected override void Dispose(bool disposing)
        {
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

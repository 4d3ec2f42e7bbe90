using Foundation;
using UIKit;
using EltaTo.Enums;
using EltaTo.Helpers;

namespace EltaTo.iOS.WebControllers
{
    /// <summary>
    /// Supplies a page's URL, title and description to the iOS share sheet.
    /// </summary>
    public class ActivityItemProvider : UIActivityItemProvider
    {
        public NSUrl Url
        {
            set { }
        }

        public string Title
        {
            set { }
        }

        public string PageDescription
        {
            set { }
        }

        protected override void Dispose(bool disposing)
        {
        }
    }
}

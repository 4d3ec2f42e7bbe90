/*
 * Share-sheet item provider whose text is built from three write-only properties each time Item is
 * read.
 */
using System.Linq;
using Foundation;
using UIKit;
using EltaTo.Helpers;

namespace EltaTo.iOS.WebControllers
{
    public class ActivityItemProvider : UIActivityItemProvider
    {
        /// <summary>
        /// For example, a title "A", no description and a link give "A", a newline and the link; if
        /// all three are empty, Item is an empty string.
        /// </summary>
        NSUrl url;
        string title;
        string pageDescription;

        public NSUrl Url
        {
            set { url = value; }
        }

        public string Title
        {
            set { title = value; }
        }

        public string PageDescription
        {
            set { pageDescription = value; }
        }

        /// <summary>
        /// The title, the description and the link, one a line; empty parts are left out.
        /// </summary>
        public override NSObject Item => new NSString(string.Join("\n", new[] { title, pageDescription, url?.AbsoluteString }.Where(it => !string.IsNullOrEmpty(it))));

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}

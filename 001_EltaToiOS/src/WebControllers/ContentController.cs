/*
 * Subclasses WKUserContentController and adds no behaviour of its own.
 */
using CoreGraphics;
using EltaTo.Models;
using UIKit;
using WebKit;

namespace EltaTo.iOS.WebControllers
{
    public class ContentController : WKUserContentController
    {
        public ContentController()
        {
        }
    }
}

using UIKit;

namespace EltaTo.iOS.WebControllers
{
    /// <summary>
    /// The med-notes screen, which the web screen recognises on top of its navigation stack.
    /// </summary>
    public class MednotesViewController : UIViewController
    {
    }
}

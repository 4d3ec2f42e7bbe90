using WebKit;

namespace EltaTo.iOS.WebControllers
{
    /// <summary>
    /// The web screen's UI delegate; WebKit's own panels serve its pages.
    /// </summary>
    public class UiDelegate : WKUIDelegate
    {
        private readonly GalmerexWebViewController _controller;

        public UiDelegate(GalmerexWebViewController controller)
        {
            _controller = controller;
        }
    }
}

using System.Linq;
using EltaTo.Analytics;
using EltaTo.Managers;
using Foundation;
using Newtonsoft.Json;
using Utilities;
using WebKit;

namespace EltaTo.iOS.WebControllers
{
    /// <summary>
    /// Receives the messages the web screen's pages post to window.webkit.messageHandlers. A
    /// message with no counterpart in this app (findDoctor) is ignored.
    /// </summary>
    public class WebScriptMessageHandler : WKScriptMessageHandler
    {
        /// <summary>
        /// The tab of the discount card, whose map finds pharmacy locations.
        /// </summary>
        private const int DISCOUNT_CARD_TAB = 1;
        private readonly GalmerexWebViewController _controller;

        public WebScriptMessageHandler(GalmerexWebViewController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// String bodies carry a URL or a postcode; track carries an object with category, action
        /// and label. Answers go back to the page as window variables.
        /// </summary>
        public override void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
        {
            var text = (message.Body as NSString)?.ToString();
            switch (message.Name)
            {
                case "prefs":
                    var prefs = Settings.Current.ApplicationSettings.OfType<Settings.SwitchSetting>().ToDictionary(it => it.Name, it => it.Value);
                    message.WebView?.EvaluateJavascript($"window.dd_prefs = {JsonConvert.SerializeObject(prefs)}");
                    break;
                case "saveLocation" when text != null:
                    Settings.Set(Settings.SettingsKeys.PostCodeKey, text);
                    break;
                case "track":
                    var body = message.Body as NSDictionary;
                    AnalyticsManager.TrackAppEvent(new AnalyticEvent
                    {
                        CategoryName = body?["category"]?.ToString(),
                        Action = body?["action"]?.ToString(),
                        Label = body?["label"]?.ToString()
                    });
                    break;
                case "findLocations":
                    if (_controller.TabBarController != null)
                    {
                        _controller.TabBarController.SelectedIndex = DISCOUNT_CARD_TAB;
                    }
                    break;
                case "deeplink":
                    _controller.SetUrl(text);
                    _controller.LoadWebviewUrl();
                    break;
                case "galmerexCouponKeychainUuid":
                    message.WebView?.EvaluateJavascript($"window.galmerexCouponKeychainUuid = {JsonConvert.ToString(DcUuid.GetUuid())}");
                    break;
                case "pdf":
                case "print":
                    _controller.Print(text);
                    break;
            }
        }
    }
}

// Plain stand-in of Apple's WebKit for running EltaTo off-device: a web view records what it is asked to load and run,
// and reports each navigation to its delegate; it fetches and renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using UIKit;

namespace WebKit
{
	public enum WKNavigationActionPolicy { Cancel, Allow }
	public enum WKNavigationResponsePolicy { Cancel, Allow }
	public enum WKNavigationType { LinkActivated, FormSubmitted, BackForward, Reload, FormResubmitted, Other = -1 }
	public enum WKUserScriptInjectionTime { AtDocumentStart, AtDocumentEnd }

	public class WKNavigation : NSObject
	{
	}

	public class WKFrameInfo : NSObject
	{
		public bool MainFrame { get; internal set; }
		public NSUrlRequest Request { get; internal set; }
	}

	public class WKNavigationAction : NSObject
	{
		public NSUrlRequest Request { get; internal set; }
		public WKFrameInfo TargetFrame { get; internal set; }
		public WKFrameInfo SourceFrame { get; internal set; }
		public WKNavigationType NavigationType { get; internal set; }
	}

	public class WKNavigationResponse : NSObject
	{
		public NSUrlResponse Response { get; internal set; }
		public bool IsForMainFrame { get; internal set; }
	}

	public class WKBackForwardListItem : NSObject
	{
		internal WKBackForwardListItem(NSUrl url) { Url = url; InitialUrl = url; }
		/// <summary>When the page was visited, in milliseconds since 1970 (not in WebKit's API, the app reads it).</summary>
		public long Timestamp { get; } = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		public NSUrl Url { get; }
		public NSUrl InitialUrl { get; }
	}

	public class WKBackForwardList : NSObject
	{
		internal readonly List<WKBackForwardListItem> Items = new List<WKBackForwardListItem>();
		internal int Index = -1;

		public WKBackForwardListItem CurrentItem => Index >= 0 ? Items[Index] : null;
		public WKBackForwardListItem BackItem => Index > 0 ? Items[Index - 1] : null;
		public WKBackForwardListItem ForwardItem => Index + 1 < Items.Count ? Items[Index + 1] : null;
		public WKBackForwardListItem[] ForwardList => Items.Skip(Index + 1).ToArray();
	}

	public class WKUserScript : NSObject
	{
		public WKUserScript(NSString source, WKUserScriptInjectionTime injectionTime, bool isForMainFrameOnly)
		{
			Source = source;
			InjectionTime = injectionTime;
			IsForMainFrameOnly = isForMainFrameOnly;
		}

		public NSString Source { get; }
		public WKUserScriptInjectionTime InjectionTime { get; }
		public bool IsForMainFrameOnly { get; }
	}

	public class WKScriptMessage : NSObject
	{
		public string Name { get; internal set; }
		public NSObject Body { get; internal set; }
		public WKWebView WebView { get; internal set; }
	}

	public interface IWKScriptMessageHandler
	{
		void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message);
	}

	public abstract class WKScriptMessageHandler : NSObject, IWKScriptMessageHandler
	{
		public abstract void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message);
	}

	public class WKUserContentController : NSObject
	{
		readonly List<WKUserScript> _scripts = new List<WKUserScript>();
		readonly Dictionary<string, IWKScriptMessageHandler> _handlers = new Dictionary<string, IWKScriptMessageHandler>();

		public WKUserScript[] UserScripts => _scripts.ToArray();
		/// <summary>
		/// Scripts are only stored, and no load injects them into a page.
		/// </summary>
		public void AddUserScript(WKUserScript userScript) => _scripts.Add(userScript);
		public void RemoveAllUserScripts() => _scripts.Clear();
		/// <summary>
		/// A second handler under the same name replaces the first, whereas WebKit raises an
		/// exception when a name is already taken.
		/// </summary>
		public void AddScriptMessageHandler(IWKScriptMessageHandler scriptMessageHandler, string name) => _handlers[name] = scriptMessageHandler;
		public void RemoveScriptMessageHandler(string name) => _handlers.Remove(name);

		/// <summary>Delivers what a page's <c>window.webkit.messageHandlers[name].postMessage(body)</c> would; false when no handler has that name.</summary>
		public bool PostMessage(string name, NSObject body, WKWebView webView = null)
		{
			if (!_handlers.TryGetValue(name, out var handler))
				return false;
			handler.DidReceiveScriptMessage(this, new WKScriptMessage { Name = name, Body = body, WebView = webView });
			return true;
		}
	}

	public class WKProcessPool : NSObject
	{
	}

	public class WKWebViewConfiguration : NSObject
	{
		public WKUserContentController UserContentController { get; set; } = new WKUserContentController();
		public WKProcessPool ProcessPool { get; set; } = new WKProcessPool();
	}

	public class WKNavigationDelegate : NSObject
	{
		public virtual void DecidePolicy(WKWebView webView, WKNavigationAction navigationAction, Action<WKNavigationActionPolicy> decisionHandler) => decisionHandler(WKNavigationActionPolicy.Allow);
		public virtual void DecidePolicy(WKWebView webView, WKNavigationResponse navigationResponse, Action<WKNavigationResponsePolicy> decisionHandler) => decisionHandler(WKNavigationResponsePolicy.Allow);
		public virtual void DidStartProvisionalNavigation(WKWebView webView, WKNavigation navigation) { }
		public virtual void DidCommitNavigation(WKWebView webView, WKNavigation navigation) { }
		public virtual void DidFinishNavigation(WKWebView webView, WKNavigation navigation) { }
		public virtual void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error) { }
		public virtual void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error) { }
	}

	public class WKWindowFeatures : NSObject
	{
	}

	public class WKUIDelegate : NSObject
	{
		public virtual WKWebView CreateWebView(WKWebView webView, WKWebViewConfiguration configuration, WKNavigationAction navigationAction, WKWindowFeatures windowFeatures) => null;
		public virtual void RunJavaScriptAlertPanel(WKWebView webView, string message, WKFrameInfo frame, Action completionHandler) => completionHandler();
	}

	/// <summary>Loads nothing: each navigation is asked of the delegate's DecidePolicy and, when allowed, reported as started
	/// (answered with <see cref="ResponseStatus"/> when set), committed and finished (EstimatedProgress goes to 1), and kept in the back-forward list.</summary>
	public class WKWebView : UIView
	{
		readonly List<string> _scripts = new List<string>();
		readonly List<string> _loads = new List<string>();

		public WKWebView(CGRect frame, WKWebViewConfiguration configuration) : base(frame) { Configuration = configuration ?? new WKWebViewConfiguration(); }

		public WKWebViewConfiguration Configuration { get; }
		public WKNavigationDelegate NavigationDelegate { get; set; }
		public WKUIDelegate UIDelegate { get; set; }
		public WKBackForwardList BackForwardList { get; } = new WKBackForwardList();
		public NSUrl Url { get; private set; }
		/// <summary>The last request loaded (UIWebView's name for it, which the app reads too).</summary>
		public NSUrlRequest Request { get; private set; }
		public string CustomUserAgent { get; set; }
		public bool IsLoading { get; private set; }
		public double EstimatedProgress { get; private set; }
		public bool CanGoBack => BackForwardList.BackItem != null;
		public bool CanGoForward => BackForwardList.ForwardItem != null;

		/// <summary>Every URL loaded, oldest first.</summary>
		public string[] LoadedUrls { get { lock (_loads) return _loads.ToArray(); } }
		/// <summary>Every script run, oldest first.</summary>
		public string[] EvaluatedScripts { get { lock (_scripts) return _scripts.ToArray(); } }

		/// <summary>Test hook: when set, each load answers with this HTTP status, which the delegate may refuse (the load then fails).</summary>
		public nint? ResponseStatus { get; set; }

		public WKNavigation LoadRequest(NSUrlRequest request) => Navigate(request, WKNavigationType.Other, () => AddToHistory(request.Url));

		/// <summary>Follows a link on the page as a tap does. A link aimed at a new window comes with no target frame and,
		/// when allowed, is loaded in the web view that the UI delegate creates (none: nothing opens).</summary>
		public WKNavigation ClickLink(NSUrl url, bool newWindow = false)
		{
			var request = new NSUrlRequest(url);
			if (!newWindow)
				return Navigate(request, WKNavigationType.LinkActivated, () => AddToHistory(url));
			var action = new WKNavigationAction { Request = request, NavigationType = WKNavigationType.LinkActivated };
			void Decided(WKNavigationActionPolicy policy)
			{
				if (policy == WKNavigationActionPolicy.Allow)
					UIDelegate?.CreateWebView(this, new WKWebViewConfiguration(), action, new WKWindowFeatures())?.LoadRequest(request);
			}
			if (NavigationDelegate != null)
				NavigationDelegate.DecidePolicy(this, action, Decided);
			else
				Decided(WKNavigationActionPolicy.Allow);
			return null;
		}

		void AddToHistory(NSUrl url)
		{
			var list = BackForwardList;
			list.Items.RemoveRange(list.Index + 1, list.Items.Count - list.Index - 1);
			list.Items.Add(new WKBackForwardListItem(url));
			list.Index = list.Items.Count - 1;
		}

		public WKNavigation GoBack() => CanGoBack ? Navigate(new NSUrlRequest(BackForwardList.BackItem.Url), WKNavigationType.BackForward, () => BackForwardList.Index--) : null;
		public WKNavigation GoForward() => CanGoForward ? Navigate(new NSUrlRequest(BackForwardList.ForwardItem.Url), WKNavigationType.BackForward, () => BackForwardList.Index++) : null;
		public WKNavigation Reload() => Url == null ? null : Navigate(new NSUrlRequest(Url), WKNavigationType.Reload, () => { });
		/// <summary>
		/// This only clears IsLoading, whereas WebKit cancels a load in progress. Here a navigation
		/// completes inside its load call, so there is nothing left to cancel.
		/// </summary>
		public void StopLoading() => IsLoading = false;

		WKNavigation Navigate(NSUrlRequest request, WKNavigationType type, Action commitToHistory)
		{
			var navigation = new WKNavigation();
			var action = new WKNavigationAction { Request = request, NavigationType = type, TargetFrame = new WKFrameInfo { MainFrame = true, Request = request } };
			void Decided(WKNavigationActionPolicy policy)
			{
				if (policy != WKNavigationActionPolicy.Allow)
					return;
				lock (_loads)
					_loads.Add(request.Url?.AbsoluteString);
				Request = request;
				Url = request.Url;
				IsLoading = true;
				EstimatedProgress = 0.1;
				NavigationDelegate?.DidStartProvisionalNavigation(this, navigation);
				if (ResponseStatus is nint status && NavigationDelegate != null)
				{
					var refused = false;
					NavigationDelegate.DecidePolicy(this, new WKNavigationResponse { Response = new NSHttpUrlResponse(request.Url, status), IsForMainFrame = true },
						p => refused = p != WKNavigationResponsePolicy.Allow);
					if (refused)
					{
						IsLoading = false;
						NavigationDelegate.DidFailProvisionalNavigation(this, navigation, new NSError(new NSString("WebKitErrorDomain"), 102));
						return;
					}
				}
				commitToHistory();
				NavigationDelegate?.DidCommitNavigation(this, navigation);
				EstimatedProgress = 1;
				// Only this final value is reported to observers, and the earlier 0.1 is set
				// silently. WebKit also reports intermediate progress and changes to IsLoading and
				// Url.
				DidChangeValue("estimatedProgress", NSNumber.FromDouble(1));
				IsLoading = false;
				NavigationDelegate?.DidFinishNavigation(this, navigation);
			}
			// When the delegate answers at once, the whole navigation up to DidFinishNavigation
			// runs inside this call. WebKit reports each step later, after the load call has
			// returned.
			if (NavigationDelegate != null)
				NavigationDelegate.DecidePolicy(this, action, Decided);
			else
				Decided(WKNavigationActionPolicy.Allow);
			return navigation;
		}

		/// <summary>Records the script; nothing runs it, so the result is null.</summary>
		public string EvaluateJavascript(string script)
		{
			lock (_scripts)
				_scripts.Add(script);
			return null;
		}
	}
}

// Plain stand-in of Apple's UIKit view controllers and application for running EltaTo off-device: keeps the controller stacks and calls the app back as iOS would.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public enum UIModalTransitionStyle { CoverVertical, FlipHorizontal, CrossDissolve, PartialCurl }
	public enum UIModalPresentationStyle { Automatic = -2, None = -1, FullScreen = 0, PageSheet, FormSheet, CurrentContext, Custom, OverFullScreen, OverCurrentContext, Popover }
	public enum UIInterfaceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeRight, LandscapeLeft }
	[Flags]
	public enum UIInterfaceOrientationMask : ulong { Portrait = 2, LandscapeLeft = 16, LandscapeRight = 8, PortraitUpsideDown = 4, Landscape = 24, All = 30, AllButUpsideDown = 26 }
	public enum UIAlertControllerStyle { ActionSheet, Alert }
	public enum UIAlertActionStyle { Default, Cancel, Destructive }

	public class UIViewController : UIResponder
	{
		enum Appearance { Hidden, Appearing, Visible, Disappearing }

		UIView _view;
		Appearance _appearance;

		public UIViewController() { }
		public UIViewController(IntPtr handle) : base(handle) { }

		/// <summary>Created on first access: <see cref="LoadView"/>, then <see cref="ViewDidLoad"/>.</summary>
		public UIView View
		{
			get
			{
				if (_view == null)
				{
					LoadView();
					_view ??= new UIView(UIScreen.MainScreen.Bounds);
					ViewDidLoad();
				}
				return _view;
			}
			set => _view = value;
		}

		public bool IsViewLoaded => _view != null;
		public string Title { get; set; }
		public UINavigationItem NavigationItem { get; } = new UINavigationItem();
		public UITabBarItem TabBarItem { get; set; }
		public UIBarButtonItem[] ToolbarItems { get; set; }
		public virtual UIModalPresentationStyle ModalPresentationStyle { get; set; } = UIModalPresentationStyle.Automatic;
		public UIModalTransitionStyle ModalTransitionStyle { get; set; }
		public bool ModalInPresentation { get; set; }
		public UIViewController ParentViewController { get; internal set; }
		public UIViewController PresentedViewController { get; private set; }
		public UIViewController PresentingViewController { get; private set; }
		public UINavigationController NavigationController => Ancestor<UINavigationController>();
		public UITabBarController TabBarController => Ancestor<UITabBarController>();

		T Ancestor<T>() where T : UIViewController
		{
			for (var p = ParentViewController; p != null; p = p.ParentViewController)
				if (p is T t)
					return t;
			return null;
		}

		public virtual void LoadView() => View = new UIView(UIScreen.MainScreen.Bounds);
		public virtual void ViewDidLoad() { }
		public virtual void ViewWillAppear(bool animated) { }
		public virtual void ViewDidAppear(bool animated) { }
		public virtual void ViewWillDisappear(bool animated) { }
		public virtual void ViewDidDisappear(bool animated) { }
		public virtual void DidReceiveMemoryWarning() { }
		public virtual void WillRotate(UIInterfaceOrientation toInterfaceOrientation, double duration) { }

		public void SetToolbarItems(UIBarButtonItem[] items, bool animated) => ToolbarItems = items;

		/// <summary>Shows <paramref name="viewControllerToPresent"/> over this one (only one at a time, as on iOS);
		/// a full-screen presentation hides this controller.</summary>
		public void PresentViewController(UIViewController viewControllerToPresent, bool animated, Action completionHandler)
		{
			if (PresentedViewController != null)
			{
				Console.Error.WriteLine($"Warning: Attempt to present {viewControllerToPresent} on {this} which is already presenting {PresentedViewController}");
				return;
			}
			PresentedViewController = viewControllerToPresent;
			viewControllerToPresent.PresentingViewController = this;
			var covers = viewControllerToPresent.ModalPresentationStyle == UIModalPresentationStyle.FullScreen;
			if (covers) BeginDisappear(animated);
			viewControllerToPresent.BeginAppear(animated);
			if (covers) EndDisappear(animated);
			viewControllerToPresent.EndAppear(animated);
			// All appearance callbacks and the completion run before this returns, whereas UIKit
			// calls ViewDidAppear and the completion after the transition ends.
			completionHandler?.Invoke();
		}

		/// <summary>Dismisses the controller this one presents, or else this one from its presenter.</summary>
		public void DismissViewController(bool animated, Action completionHandler)
		{
			var presenter = PresentedViewController != null ? this : PresentingViewController;
			var presented = presenter?.PresentedViewController;
			if (presented == null)
			{
				completionHandler?.Invoke();
				return;
			}
			presented.PresentedViewController?.DismissViewController(animated, null);
			var covered = presented.ModalPresentationStyle == UIModalPresentationStyle.FullScreen;
			presented.BeginDisappear(animated);
			if (covered) presenter.BeginAppear(animated);
			presented.EndDisappear(animated);
			if (covered) presenter.EndAppear(animated);
			presenter.PresentedViewController = null;
			presented.PresentingViewController = null;
			completionHandler?.Invoke();
		}

		/// <summary>The child a container shows (the top of a navigation stack, the selected tab).</summary>
		internal virtual UIViewController VisibleChild => null;
		internal bool IsShowing => _appearance == Appearance.Visible || _appearance == Appearance.Appearing;

		internal void BeginAppear(bool animated)
		{
			if (_appearance != Appearance.Hidden) return;
			_ = View;
			_appearance = Appearance.Appearing;
			ViewWillAppear(animated);
			VisibleChild?.BeginAppear(animated);
		}

		internal void EndAppear(bool animated)
		{
			if (_appearance != Appearance.Appearing) return;
			_appearance = Appearance.Visible;
			ViewDidAppear(animated);
			VisibleChild?.EndAppear(animated);
		}

		internal void BeginDisappear(bool animated)
		{
			if (_appearance != Appearance.Visible) return;
			_appearance = Appearance.Disappearing;
			ViewWillDisappear(animated);
			VisibleChild?.BeginDisappear(animated);
		}

		internal void EndDisappear(bool animated)
		{
			if (_appearance != Appearance.Disappearing) return;
			_appearance = Appearance.Hidden;
			ViewDidDisappear(animated);
			VisibleChild?.EndDisappear(animated);
		}

		/// <summary>Hides <paramref name="from"/> and shows <paramref name="to"/> in the order iOS uses, when the container is on screen.</summary>
		internal void Swap(UIViewController from, UIViewController to, bool animated)
		{
			if (!IsShowing || from == to) return;
			from?.BeginDisappear(animated);
			to?.BeginAppear(animated);
			from?.EndDisappear(animated);
			to?.EndAppear(animated);
		}
	}

	public class UINavigationController : UIViewController
	{
		readonly List<UIViewController> _stack = new List<UIViewController>();

		public UINavigationController() { }
		public UINavigationController(UIViewController rootViewController) { rootViewController.ParentViewController = this; _stack.Add(rootViewController); }
		public UINavigationController(IntPtr handle) : base(handle) { }

		public UINavigationBar NavigationBar { get; } = new UINavigationBar();
		public UIToolbar Toolbar { get; } = new UIToolbar();
		public bool NavigationBarHidden { get; set; }
		public bool ToolbarHidden { get; set; } = true;
		public UIViewController TopViewController => _stack.LastOrDefault();
		internal override UIViewController VisibleChild => TopViewController;

		public UIViewController[] ViewControllers
		{
			get => _stack.ToArray();
			set
			{
				var old = TopViewController;
				foreach (var vc in _stack.Except(value ?? new UIViewController[0]).ToList())
					vc.ParentViewController = null;
				_stack.Clear();
				foreach (var vc in value ?? new UIViewController[0])
				{
					vc.ParentViewController = this;
					_stack.Add(vc);
				}
				Swap(old, TopViewController, false);
			}
		}

		public void SetNavigationBarHidden(bool hidden, bool animated) => NavigationBarHidden = hidden;
		public void SetToolbarHidden(bool hidden, bool animated) => ToolbarHidden = hidden;

		public virtual void PushViewController(UIViewController viewController, bool animated)
		{
			var old = TopViewController;
			viewController.ParentViewController = this;
			// A controller already in the stack is simply added again here; UIKit throws when the
			// same instance is pushed twice.
			_stack.Add(viewController);
			Swap(old, viewController, animated);
		}

		public virtual UIViewController PopViewController(bool animated)
		{
			if (_stack.Count < 2)
				return null;
			var old = TopViewController;
			_stack.RemoveAt(_stack.Count - 1);
			Swap(old, TopViewController, animated);
			old.ParentViewController = null;
			return old;
		}

		public UIViewController[] PopToRootViewController(bool animated)
		{
			var popped = _stack.Skip(1).ToArray();
			if (popped.Length > 0)
				ViewControllers = new[] { _stack[0] };
			return popped;
		}
	}

	public class UITabBarSelectionEventArgs : EventArgs
	{
		public UITabBarSelectionEventArgs(UIViewController viewController) { ViewController = viewController; }
		public UIViewController ViewController { get; }
	}

	public class UITabBarController : UIViewController
	{
		UIViewController[] _controllers = new UIViewController[0];
		nint _selected;

		public UITabBarController() { }
		public UITabBarController(IntPtr handle) : base(handle) { }

		public UITabBar TabBar { get; } = new UITabBar();
		internal override UIViewController VisibleChild => SelectedViewController;

		/// <summary>Raised when the user picks a tab (not when code sets SelectedIndex), as on iOS.</summary>
		public event EventHandler<UITabBarSelectionEventArgs> ViewControllerSelected;

		public UIViewController[] ViewControllers
		{
			get => _controllers;
			set
			{
				var old = SelectedViewController;
				foreach (var vc in _controllers.Except(value ?? new UIViewController[0]))
					vc.ParentViewController = null;
				_controllers = value ?? new UIViewController[0];
				foreach (var vc in _controllers)
					vc.ParentViewController = this;
				if (_selected >= _controllers.Length)
					_selected = 0;
				Swap(old, SelectedViewController, false);
			}
		}

		public nint SelectedIndex
		{
			get => _selected;
			set
			{
				if (value < 0 || value >= _controllers.Length)
					return;
				var old = SelectedViewController;
				_selected = value;
				Swap(old, SelectedViewController, false);
			}
		}

		public UIViewController SelectedViewController
		{
			get => _controllers.Length == 0 ? null : _controllers[_selected];
			set { var i = Array.IndexOf(_controllers, value); if (i >= 0) SelectedIndex = i; }
		}

		/// <summary>Picks a tab as a tap on the tab bar does.</summary>
		public void SelectTab(int index)
		{
			SelectedIndex = index;
			ViewControllerSelected?.Invoke(this, new UITabBarSelectionEventArgs(SelectedViewController));
		}
	}

	public class UITableViewController : UIViewController
	{
		readonly UITableViewStyle _style;

		public UITableViewController() { }
		public UITableViewController(UITableViewStyle withStyle) { _style = withStyle; }
		public UITableViewController(IntPtr handle) : base(handle) { }

		public UITableView TableView { get => View as UITableView; set => View = value; }
		public override void LoadView() => View = new UITableView(UIScreen.MainScreen.Bounds, _style);
	}

	public class UIAlertAction : NSObject
	{
		internal Action<UIAlertAction> Handler;

		public static UIAlertAction Create(string title, UIAlertActionStyle style, Action<UIAlertAction> handler) =>
			new UIAlertAction { Title = title, Style = style, Handler = handler };

		public string Title { get; private set; }
		public UIAlertActionStyle Style { get; private set; }
		public bool Enabled { get; set; } = true;
	}

	public class UIAlertController : UIViewController
	{
		readonly List<UIAlertAction> _actions = new List<UIAlertAction>();
		readonly List<UITextField> _textFields = new List<UITextField>();

		public static UIAlertController Create(string title, string message, UIAlertControllerStyle preferredStyle) =>
			new UIAlertController { Title = title, Message = message, PreferredStyle = preferredStyle };

		public string Message { get; set; }
		public UIAlertControllerStyle PreferredStyle { get; private set; }
		public UIAlertAction[] Actions => _actions.ToArray();
		public UITextField[] TextFields => _textFields.ToArray();
		public override UIModalPresentationStyle ModalPresentationStyle { get => UIModalPresentationStyle.OverFullScreen; set { } }

		public void AddAction(UIAlertAction action) => _actions.Add(action);

		public void AddTextField(Action<UITextField> configurationHandler)
		{
			var field = new UITextField();
			configurationHandler?.Invoke(field);
			_textFields.Add(field);
			View.AddSubview(field);
		}

		/// <summary>Taps the action titled <paramref name="title"/>: the alert goes away, then the action's handler runs.</summary>
		public bool RunAction(string title)
		{
			var action = _actions.FirstOrDefault(a => a.Enabled && string.Equals(a.Title, title, StringComparison.OrdinalIgnoreCase));
			if (action == null)
				return false;
			DismissViewController(true, null);
			action.Handler?.Invoke(action);
			return true;
		}
	}

	public class UIWindow : UIView
	{
		UIViewController _root;

		public UIWindow() : base(UIScreen.MainScreen.Bounds) { }
		public UIWindow(CGRect frame) : base(frame) { }

		public bool IsKeyWindow => UIApplication.SharedApplication.KeyWindow == this;

		public UIViewController RootViewController
		{
			get => _root;
			set
			{
				var old = _root;
				old?.View.RemoveFromSuperview();
				_root = value;
				if (value != null)
					AddSubview(value.View);
				if (IsKeyWindow && !Hidden)
				{
					old?.BeginDisappear(false);
					value?.BeginAppear(false);
					old?.EndDisappear(false);
					value?.EndAppear(false);
				}
			}
		}

		public void MakeKeyWindow() => UIApplication.SharedApplication.KeyWindow = this;

		public void MakeKeyAndVisible()
		{
			MakeKeyWindow();
			Hidden = false;
			_root?.BeginAppear(false);
			_root?.EndAppear(false);
		}
	}

	public interface IUIApplicationDelegate { }

	public class UIApplicationDelegate : UIResponder, IUIApplicationDelegate
	{
		public virtual UIWindow Window { get; set; }
		public virtual bool FinishedLaunching(UIApplication application, NSDictionary launchOptions) => true;
		public virtual void OnActivated(UIApplication application) { }
		public virtual void OnResignActivation(UIApplication application) { }
		public virtual void DidEnterBackground(UIApplication application) { }
		public virtual void WillEnterForeground(UIApplication application) { }
		public virtual void WillTerminate(UIApplication application) { }
	}

	public class UIApplicationOpenUrlOptions
	{
	}

	public class UIApplication : UIResponder
	{
		public static UIApplication SharedApplication { get; } = new UIApplication();

		public IUIApplicationDelegate Delegate { get; set; }
		public UIWindow KeyWindow { get; internal set; }

		/// <summary>Every URL the app asked iOS to open, oldest first.</summary>
		public List<string> OpenedUrls { get; } = new List<string>();

		/// <summary>Any URL counts as openable; opening it is only recorded.</summary>
		public bool CanOpenUrl(NSUrl url) => url != null;

		public bool OpenUrl(NSUrl url)
		{
			if (url == null)
				return false;
			lock (OpenedUrls)
				OpenedUrls.Add(url.AbsoluteString);
			return true;
		}

		public void OpenUrl(NSUrl url, UIApplicationOpenUrlOptions options, Action<bool> completion) => completion?.Invoke(OpenUrl(url));

		/// <summary>The legacy local notifications; none are ever scheduled through them here.</summary>
		public void CancelAllLocalNotifications() { }

		/// <summary>Runs the app: makes the delegate, launches it, then serves the screen console on standard input and output until input ends.</summary>
		public static void Main(string[] args, string principalClassName, Type delegateType)
		{
			// Unlike UIKit's UIApplication.Main, which never returns, this one returns when the
			// console input ends, after WillTerminate. DidEnterBackground and WillEnterForeground
			// are never called.
			var app = SharedApplication;
			var appDelegate = (UIApplicationDelegate)Activator.CreateInstance(delegateType);
			app.Delegate = appDelegate;
			appDelegate.FinishedLaunching(app, new NSDictionary());
			appDelegate.OnActivated(app);
			ScreenConsole.Run(Console.In, Console.Out);
			appDelegate.WillTerminate(app);
		}
	}

	public static class UIActivityType
	{
		public static NSString AssignToContact { get; } = new NSString("com.apple.UIKit.activity.AssignToContact");
		public static NSString SaveToCameraRoll { get; } = new NSString("com.apple.UIKit.activity.SaveToCameraRoll");
		public static NSString AddToReadingList { get; } = new NSString("com.apple.UIKit.activity.AddToReadingList");
	}

	public class UIActivityItemProvider : NSObject
	{
		protected UIActivityItemProvider() { }
		public UIActivityItemProvider(NSObject placeholderItem) { }

		/// <summary>What the share sheet shares.</summary>
		public virtual NSObject Item => null;
	}

	public class UIActivity : NSObject
	{
	}

	/// <summary>The share sheet: lists what its items share, a line each; nothing is shared.</summary>
	public class UIActivityViewController : UIViewController
	{
		public UIActivityViewController(NSObject[] activityItems, UIActivity[] applicationActivities) { ActivityItems = activityItems; }

		public NSObject[] ActivityItems { get; }
		public NSString[] ExcludedActivityTypes { get; set; }

		public override void LoadView()
		{
			base.LoadView();
			foreach (var item in ActivityItems)
				foreach (var line in (((item as UIActivityItemProvider)?.Item ?? item)?.ToString() ?? "").Split('\n'))
					View.AddSubview(new UILabel { Text = line });
		}
	}

	public class UIPasteboard : NSObject
	{
		public static UIPasteboard General { get; } = new UIPasteboard();
		public string String { get; set; }
	}

	public class UIPrintFormatter : NSObject
	{
	}

	public class UIViewPrintFormatter : UIPrintFormatter
	{
		internal UIViewPrintFormatter(UIView view) { View = view; }
		public UIView View { get; }
	}

	public class UIPrintPageRenderer : NSObject
	{
		readonly List<UIPrintFormatter> _formatters = new List<UIPrintFormatter>();

		public nfloat HeaderHeight { get; set; }
		/// <summary>Nothing is laid out: each formatter fills one page.</summary>
		public virtual nint NumberOfPages => _formatters.Count;
		/// <summary>
		/// The starting page index is ignored: formatters keep the order they were added in, one
		/// page each, whereas UIKit places each one at the page given.
		/// </summary>
		public void AddPrintFormatter(UIPrintFormatter formatter, nint startingAtPageAtIndex) => _formatters.Add(formatter);
		internal IEnumerable<UIPrintFormatter> Formatters => _formatters;
		public virtual void DrawHeaderForPage(nint index, CGRect headerRect) { }
	}

	public delegate void UIPrintInteractionCompletionHandler(UIPrintInteractionController printInteractionController, bool completed, NSError error);

	/// <summary>Prints on no printer: presenting runs the renderer over its pages (headers drawn only when HeaderHeight is set, as
	/// UIKit does), keeps the text each page drew and shows a print panel with that text and the page's address.</summary>
	public class UIPrintInteractionController : NSObject
	{
		public static UIPrintInteractionController SharedPrintController { get; } = new UIPrintInteractionController();

		public UIPrintPageRenderer PrintPageRenderer { get; set; }

		/// <summary>The text drawn on each page of the last print, in page order.</summary>
		public List<string> PrintedPages { get; } = new List<string>();

		public bool Present(bool animated, UIPrintInteractionCompletionHandler completion)
		{
			var renderer = PrintPageRenderer;
			PrintedPages.Clear();
			for (nint i = 0; renderer != null && i < renderer.NumberOfPages; i++)
			{
				UIStringDrawing.Page = new System.Text.StringBuilder();
				if (renderer.HeaderHeight > 0)
					renderer.DrawHeaderForPage(i, new CGRect(0, 0, 612, renderer.HeaderHeight));
				PrintedPages.Add(UIStringDrawing.Page.ToString());
			}
			UIStringDrawing.Page = null;
			var address = string.Join(" ", renderer?.Formatters.OfType<UIViewPrintFormatter>().Select(f => (f.View as WebKit.WKWebView)?.Url?.AbsoluteString) ?? new string[0]);
			var panel = new UIViewController { Title = "Print" };
			panel.View.AddSubview(new UILabel { Text = "print: " + string.Join(" ", PrintedPages.Append(address).Select(p => p.Trim()).Where(p => p.Length > 0)) });
			ScreenConsole.TopController()?.PresentViewController(panel, animated, null);
			completion?.Invoke(this, PrintedPages.Count > 0, null);
			return true;
		}
	}
}

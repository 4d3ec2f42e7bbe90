// Text front of the plain iOS stand-in: prints the visible screen and plays the user's taps and typing from commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CoreLocation;
using Foundation;
using MapKit;
using WebKit;

namespace UIKit
{
	/// <summary>
	/// The visible screen is window root → selected tab → top of the navigation stack → topmost presented controller.
	/// Commands: show, tab N, tap TEXT (a row with a switch turns its switch), type TEXT, search, row N, alert TEXT, back,
	/// link URL, location LAT LON, location off, quit. After each command the addresses the app opened are listed.
	/// </summary>
	public static class ScreenConsole
	{
		public static void Run(TextReader input, TextWriter output)
		{
			output.WriteLine(WaitForScreen());
			var opened = UIApplication.SharedApplication.OpenedUrls;
			var seen = opened.Count;
			string line;
			while ((line = input.ReadLine()) != null)
			{
				if (line.Trim() == "quit")
					break;
				var message = Execute(line);
				if (message != null)
					output.WriteLine(message);
				var screen = WaitForScreen();
				lock (opened)
				{
					foreach (var url in opened.Skip(seen))
						output.WriteLine("opened: " + url);
					seen = opened.Count;
				}
				output.WriteLine(screen);
			}
		}

		/// <summary>Waits until the screen stops changing (async work of the app settles), at most about 2 s, and gives it back.</summary>
		public static string WaitForScreen()
		{
			var last = Describe();
			for (int waited = 0, stable = 0; waited < 2000 && stable < 3; waited += 100)
			{
				Thread.Sleep(100);
				var now = Describe();
				stable = now == last ? stable + 1 : 0;
				last = now;
			}
			return last;
		}

		static UIViewController Root => UIApplication.SharedApplication.KeyWindow?.RootViewController;

		static UITabBarController Tabs()
		{
			for (var vc = Root; vc != null; vc = vc.VisibleChild)
				if (vc is UITabBarController t)
					return t;
			return null;
		}

		/// <summary>The controller the user sees.</summary>
		public static UIViewController TopController()
		{
			var vc = Root;
			while (vc != null)
			{
				if (vc.PresentedViewController != null)
					vc = vc.PresentedViewController;
				else if (vc.VisibleChild != null)
					vc = vc.VisibleChild;
				else
					break;
			}
			return vc;
		}

		public static string Describe()
		{
			// The app's async work may change views while they are read: read again once.
			try { return DescribeTop(); }
			catch (InvalidOperationException) { return DescribeTop(); }
		}

		static string DescribeTop()
		{
			var top = TopController();
			if (top == null)
				return "(no window)";
			var sb = new StringBuilder();
			var tabs = Tabs();
			if (tabs != null && top.PresentingViewController == null)
				sb.AppendLine("tabs: " + string.Join(" | ", tabs.ViewControllers.Select((vc, i) =>
					(i == tabs.SelectedIndex ? "*" : "") + (i + 1) + " " + TitleOf(vc))));
			if (top is UIAlertController alert)
			{
				sb.AppendLine($"ALERT: {alert.Title}" + (string.IsNullOrEmpty(alert.Message) ? "" : $" - {alert.Message}"));
				foreach (var f in alert.TextFields)
					sb.AppendLine($"  field: \"{f.Text}\"" + (f.Placeholder == null ? "" : $" ({f.Placeholder})"));
				sb.AppendLine("  actions: " + string.Join(" ", alert.Actions.Select(a => $"[{a.Title}]")));
				return sb.ToString().TrimEnd();
			}
			var nav = top.NavigationController;
			var items = new List<UIBarButtonItem> { top.NavigationItem.LeftBarButtonItem, top.NavigationItem.RightBarButtonItem };
			items.AddRange((top.NavigationItem.LeftBarButtonItems ?? new UIBarButtonItem[0]).Concat(top.NavigationItem.RightBarButtonItems ?? new UIBarButtonItem[0]));
			var bar = string.Join(" ", items.Where(i => i != null).Distinct().Select(ItemText));
			sb.AppendLine($"== {TitleOf(top)} ==" + (nav != null && nav.ViewControllers.Length > 1 ? "  < back" : "") + (bar.Length > 0 ? "  " + bar : ""));
			Describe(top.View, sb, "");
			if (nav != null && !nav.ToolbarHidden && top.ToolbarItems != null)
				sb.AppendLine("toolbar: " + string.Join(" ", top.ToolbarItems.Select(ItemText)));
			return sb.ToString().TrimEnd();
		}

		static string TitleOf(UIViewController vc)
		{
			var shown = vc is UINavigationController n ? n.TopViewController ?? vc : vc;
			return vc.TabBarItem?.Title ?? vc.Title ?? shown.Title ?? shown.NavigationItem.Title ?? shown.GetType().Name;
		}

		static string ItemText(UIBarButtonItem i) => $"[{ItemTitle(i)}]" + (i.Enabled ? "" : " (disabled)");

		static string ItemTitle(UIBarButtonItem i) => i.Title ?? i.AccessibilityLabel ?? (i.CustomView as UIButton)?.CurrentTitle ?? i.CustomView?.AccessibilityLabel ?? i.SystemItem?.ToString() ?? "item";

		static void Describe(UIView view, StringBuilder sb, string indent)
		{
			if (view == null || view.Hidden || view.Alpha <= 0)
				return;
			switch (view)
			{
				case UILabel l when !string.IsNullOrWhiteSpace(l.Text):
					sb.AppendLine(indent + l.Text.Trim());
					return;
				case UIButton b when (b.CurrentTitle ?? b.AccessibilityLabel) != null:
					sb.AppendLine(indent + $"[{b.CurrentTitle ?? b.AccessibilityLabel}]" + (b.Enabled ? "" : " (disabled)"));
					return;
				case UITextField t:
					sb.AppendLine(indent + $"field: \"{t.Text}\"" + (t.Placeholder == null ? "" : $" ({t.Placeholder})") + (t.IsFirstResponder ? " <typing>" : ""));
					return;
				case UISearchBar s:
					sb.AppendLine(indent + $"search: \"{s.Text}\"" + (s.Placeholder == null ? "" : $" ({s.Placeholder})"));
					return;
				case UISwitch sw:
					sb.AppendLine(indent + (sw.On ? "(on)" : "(off)"));
					return;
				case UIActivityIndicatorView a when a.IsAnimating:
					sb.AppendLine(indent + "(loading...)");
					return;
				case UITableView table:
					var rows = Rows(table);
					for (int i = 0; i < rows.Count; i++)
						sb.AppendLine(indent + $"row {i + 1}. " + Try(() => CellText(table.CellAt(rows[i]))));
					return;
				case UICollectionView tiles:
					var paths = Items(tiles);
					for (int i = 0; i < paths.Count; i++)
						sb.AppendLine(indent + $"tile {i + 1}. " + Try(() => CellText(tiles.CellForItem(paths[i]))));
					return;
				case WKWebView web:
					sb.AppendLine(indent + $"web: {web.Url}");
					return;
				case MKMapView map:
					sb.AppendLine(indent + $"map: centre {map.CenterCoordinate}, {map.Annotations.Length} pins");
					return;
			}
			foreach (var v in view.Subviews)
				Describe(v, sb, indent);
		}

		static string Try(Func<string> f)
		{
			try { return f(); }
			catch (Exception e) { return $"(error: {e.GetType().Name}: {e.Message})"; }
		}

		static string CellText(UIView cell)
		{
			if (cell == null)
				return "(no cell)";
			var sb = new StringBuilder();
			Describe(cell, sb, "");
			var text = string.Join(" ", sb.ToString().Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0));
			return text.Length > 0 ? text : cell.AccessibilityLabel ?? "(empty)";
		}

		static List<NSIndexPath> Rows(UITableView table)
		{
			var list = new List<NSIndexPath>();
			for (nint s = 0; s < table.NumberOfSections(); s++)
				for (nint r = 0; r < table.NumberOfRowsInSection(s); r++)
					list.Add(NSIndexPath.FromRowSection(r, s));
			return list;
		}

		static List<NSIndexPath> Items(UICollectionView view)
		{
			var list = new List<NSIndexPath>();
			for (nint s = 0; s < view.NumberOfSections(); s++)
				for (nint i = 0; i < view.NumberOfItemsInSection(s); i++)
					list.Add(NSIndexPath.FromItemSection(i, s));
			return list;
		}

		static IEnumerable<UIView> Visible(UIView view)
		{
			if (view == null || view.Hidden)
				yield break;
			yield return view;
			if (view is UITableView || view is UICollectionView)
				yield break;
			foreach (var v in view.Subviews.SelectMany(Visible))
				yield return v;
		}

		static bool Same(string a, string b) => a != null && string.Equals(a.Trim(), b, StringComparison.OrdinalIgnoreCase);

		/// <summary>Runs one command on the visible screen; gives back null, or a message when nothing was done.</summary>
		public static string Execute(string command)
		{
			var parts = (command ?? "").Trim().Split(new[] { ' ' }, 2);
			var verb = parts[0].ToLowerInvariant();
			var arg = parts.Length > 1 ? parts[1].Trim() : "";
			try
			{
				switch (verb)
				{
					case "":
					case "show":
					case "quit": return null;
					case "tab": return Tab(arg);
					case "tap": return Tap(arg);
					case "type": return Type(arg);
					case "search": return Search();
					case "row": return Row(arg);
					case "alert": return (TopController() as UIAlertController)?.RunAction(arg) == true ? null : $"no alert action '{arg}'";
					case "back": return Back();
					case "link": return Link(arg);
					case "location": return Location(arg);
					default: return $"unknown command '{verb}' (show, tab N, tap TEXT, type TEXT, search, row N, alert TEXT, back, link URL, location LAT LON, location off, quit)";
				}
			}
			catch (Exception e)
			{
				return $"error: {e}";
			}
		}

		static string Tab(string arg)
		{
			var tabs = Tabs();
			if (tabs == null || !int.TryParse(arg, out var n) || n < 1 || n > tabs.ViewControllers.Length)
				return $"no tab {arg}";
			tabs.SelectTab(n - 1);
			return null;
		}

		static string Tap(string text)
		{
			var top = TopController();
			if (top is UIAlertController alert)
				return alert.RunAction(text) ? null : $"no alert action '{text}'";
			var views = Visible(top?.View).ToList();
			var button = views.OfType<UIButton>().FirstOrDefault(b => b.Enabled && (Same(b.CurrentTitle, text) || Same(b.AccessibilityLabel, text)));
			if (button != null)
			{
				button.SendActionForControlEvents(UIControlEvent.TouchUpInside);
				return null;
			}
			var items = new[] { top.NavigationItem.LeftBarButtonItem, top.NavigationItem.RightBarButtonItem }
				.Concat(top.NavigationItem.LeftBarButtonItems ?? new UIBarButtonItem[0]).Concat(top.NavigationItem.RightBarButtonItems ?? new UIBarButtonItem[0])
				.Concat(top.ToolbarItems ?? new UIBarButtonItem[0]).Concat(views.OfType<UIToolbar>().SelectMany(t => t.Items ?? new UIBarButtonItem[0]));
			var item = items.FirstOrDefault(i => i != null && i.Enabled && Same(ItemTitle(i), text));
			if (item != null)
			{
				item.Click();
				return null;
			}
			foreach (var table in views.OfType<UITableView>())
			{
				var cellButton = Rows(table).Select(p => table.CellAt(p)).SelectMany(Visible).OfType<UIButton>()
					.FirstOrDefault(b => b.Enabled && (Same(b.CurrentTitle, text) || Same(b.AccessibilityLabel, text)));
				if (cellButton != null)
				{
					cellButton.SendActionForControlEvents(UIControlEvent.TouchUpInside);
					return null;
				}
				// A row with a switch is turned by its switch, as a finger on the switch does.
				var cellSwitch = Rows(table).Select(p => table.CellAt(p)).Where(c => Try(() => CellText(c)).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
					.SelectMany(Visible).OfType<UISwitch>().FirstOrDefault(s => s.Enabled);
				if (cellSwitch != null)
				{
					cellSwitch.On = !cellSwitch.On;
					cellSwitch.SendActionForControlEvents(UIControlEvent.ValueChanged);
					return null;
				}
				var path = Rows(table).FirstOrDefault(p => Same(Try(() => CellText(table.CellAt(p))), text))
					?? Rows(table).FirstOrDefault(p => Try(() => CellText(table.CellAt(p))).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
				if (path != null)
				{
					table.TapRow(path);
					return null;
				}
			}
			foreach (var tiles in views.OfType<UICollectionView>())
			{
				var path = Items(tiles).FirstOrDefault(p => Try(() => CellText(tiles.CellForItem(p))).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
				if (path != null)
				{
					tiles.TapItem(path);
					return null;
				}
			}
			var tappable = views.FirstOrDefault(v => v.GestureRecognizers.Length > 0 && (Same(v.AccessibilityLabel, text) || (v is UILabel l && Same(l.Text, text))));
			if (tappable != null)
			{
				foreach (var g in tappable.GestureRecognizers)
					g.Recognize();
				return null;
			}
			return $"nothing to tap named '{text}'";
		}

		static UIView TextTarget()
		{
			var top = TopController();
			var views = Visible(top?.View).ToList();
			if (UIResponder.FirstResponder is UIView focused && views.Contains(focused) && (focused is UITextField || focused is UISearchBar))
				return focused;
			return views.FirstOrDefault(v => v is UITextField || v is UISearchBar);
		}

		static string Type(string text)
		{
			switch (TextTarget())
			{
				case UISearchBar s: s.TypeText(text); return null;
				case UITextField t: t.TypeText(text); return null;
				default: return "no text field to type into";
			}
		}

		static string Search()
		{
			var target = TextTarget();
			var bar = target as UISearchBar ?? Visible(TopController()?.View).OfType<UISearchBar>().FirstOrDefault();
			if (bar != null)
			{
				bar.ClickSearchButton();
				return null;
			}
			if (target is UITextField t && t.ShouldReturn != null)
			{
				t.ShouldReturn(t);
				return null;
			}
			return "no search bar";
		}

		static string Row(string arg)
		{
			if (!int.TryParse(arg, out var n) || n < 1)
				return $"no row {arg}";
			foreach (var v in Visible(TopController()?.View))
			{
				if (v is UITableView table && Rows(table).Count >= n)
				{
					table.TapRow(Rows(table)[n - 1]);
					return null;
				}
				if (v is UICollectionView tiles && Items(tiles).Count >= n)
				{
					tiles.TapItem(Items(tiles)[n - 1]);
					return null;
				}
			}
			return $"no row {n}";
		}

		/// <summary>The visible web view follows a link to the address as a tap in its page does.</summary>
		static string Link(string url)
		{
			var web = Visible(TopController()?.View).OfType<WKWebView>().FirstOrDefault();
			if (web == null)
				return "no web page to follow a link in";
			web.ClickLink(new NSUrl(url));
			return null;
		}

		/// <summary>Gives the device a location fix (location use then counts as allowed while in use), or takes it away.</summary>
		static string Location(string arg)
		{
			var parts = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (arg == "off")
				CLLocationManager.DeviceLocation = null;
			else if (parts.Length == 2 && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude) && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
				CLLocationManager.DeviceLocation = new CLLocation(latitude, longitude);
			else
				return "location LAT LON, or location off";
			return null;
		}

		static string Back()
		{
			var top = TopController();
			if (top?.PresentingViewController != null && !top.ModalInPresentation)
			{
				top.DismissViewController(true, null);
				return null;
			}
			return top?.NavigationController?.PopViewController(true) != null ? null : "nothing to go back from";
		}
	}
}

/*
 * A table cell for one web search result: its term in a 17 pt semibold font, with its source
 * underneath in a 14 pt light font. Both labels wrap within the main screen's width less 60 pt.
 * UpdateData sets the fonts and the text, and IsDisposed makes it ignore calls once the cell is
 * disposed.
 */
using System;
using CoreGraphics;
using EltaTo.iOS.Models;
using EltaTo.Utilities;
using Foundation;
using UIKit;

namespace EltaTo.iOS.Views
{
	[Register("SearchCell")]
	public class SearchCell : UITableViewCell
	{
		public static readonly NSString CellId = new NSString("SearchCell");
		UILabel _title;
		UILabel _subTitle;

		/// <summary>
		/// Set once the cell is disposed, so that a late update leaves it alone.
		/// </summary>
		bool IsDisposed { get; set; }

		[Preserve(Conditional = true)]
		public SearchCell(IntPtr ptr) : base(ptr)
		{
			if (IsDisposed)
				return;

			_title = new UILabel()
			{
				Font = UIFont.PreferredBody,
				TextColor = UIColor.Black,
				Lines = 0,
				LineBreakMode = UILineBreakMode.WordWrap,
				TranslatesAutoresizingMaskIntoConstraints = true,
				AdjustsFontSizeToFitWidth = false
			};

			_subTitle = new UILabel()
			{
				Text = "",
				Font = UIFont.PreferredBody,
				TextColor = UIColor.Black,
				TextAlignment = UITextAlignment.Left,
				TranslatesAutoresizingMaskIntoConstraints = true,
				Lines = 0,
				LineBreakMode = UILineBreakMode.WordWrap
            };

			SelectionStyle = UITableViewCellSelectionStyle.Default;
			BackgroundColor = UIColor.White;

			AddSubviews(new UIView[] { _title, _subTitle });
		}

		public override void LayoutSubviews()
		{
			base.LayoutSubviews();

			var margin = 15;

			// Each label is sized to its text within the width, the source below the term.
			_title.Frame = new CGRect(margin, 10, UIScreen.MainScreen.Bounds.Width - (margin * 4), 0);
			_title.SizeToFit();
			// The source starts right at the title's bottom edge with no gap; on a 375 pt screen
			// both labels wrap within 315 pt.
			_subTitle.Frame = new CGRect(margin, _title.Frame.Bottom, UIScreen.MainScreen.Bounds.Width - (margin * 4), 0);
			_subTitle.SizeToFit();

			// The content view keeps the cell's full width but is moved 15 pt to the right.
			var result = Bounds;
			result.X = 15;
			ContentView.Frame = result;
        }

		public void UpdateData(SearchWebItem item)
		{
			if (IsDisposed)
				return;
			// A null item leaves whatever the cell showed before.
			if (item == null)
				return;

			// Fonts are set on every update and replace the body font given in the constructor.
			_title.Font = WebViewManager.Instance.GetCustomFont(WebViewManager.FontSemiBold, 17);
			_title.Text = item.Term;

			_subTitle.Font = WebViewManager.Instance.GetCustomFont(WebViewManager.FontLight, 14);
			_subTitle.Text = item.Source;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_title.Dispose();
				_subTitle.Dispose();
			}
			// Set after the labels are disposed, so a later UpdateData returns early.
			IsDisposed = true;

			base.Dispose(disposing);
		}
	}
}

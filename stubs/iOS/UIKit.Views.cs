// Plain stand-in of Apple's UIKit views and controls for running EltaTo off-device: keeps state, renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public enum UIControlState : ulong { Normal = 0, Highlighted = 1, Disabled = 2, Selected = 4 }
	[Flags]
	public enum UIControlEvent : ulong { TouchDown = 1, TouchUpInside = 1 << 6, ValueChanged = 1 << 12, EditingDidBegin = 1 << 16, EditingChanged = 1 << 17, EditingDidEnd = 1 << 18 }
	public enum UIButtonType { Custom, System, DetailDisclosure, InfoLight, InfoDark, ContactAdd, RoundedRect = System }
	public enum UITextAlignment { Left, Center, Right, Justified, Natural }
	public enum UILineBreakMode { WordWrap, CharacterWrap, Clip, HeadTruncation, TailTruncation, MiddleTruncation }
	[Flags]
	public enum UIAccessibilityTrait : long { None = 0, Button = 1, Link = 2, Image = 4, Selected = 8, StaticText = 64, Header = 65536 }
	[Flags]
	public enum UIViewAutoresizing : ulong
	{
		None = 0, FlexibleLeftMargin = 1, FlexibleWidth = 2, FlexibleRightMargin = 4, FlexibleTopMargin = 8, FlexibleHeight = 16, FlexibleBottomMargin = 32,
		FlexibleMargins = FlexibleLeftMargin | FlexibleRightMargin | FlexibleTopMargin | FlexibleBottomMargin,
		FlexibleDimensions = FlexibleWidth | FlexibleHeight, All = 63
	}
	[Flags]
	public enum UIViewAnimationOptions : ulong { CurveEaseInOut = 0, TransitionCrossDissolve = 5 << 20 }
	public enum UIActivityIndicatorViewStyle { WhiteLarge, White, Gray, Medium = 100, Large = 101 }
	public enum UIProgressViewStyle { Default, Bar }
	public enum UIImageRenderingMode { Automatic, AlwaysOriginal, AlwaysTemplate }
	public enum UITextFieldViewMode { Never, WhileEditing, UnlessEditing, Always }
	public enum UITextAutocapitalizationType { None, Words, Sentences, AllCharacters }
	public enum UIKeyboardType { Default, NumberPad = 4, EmailAddress = 7 }
	public enum UIScrollViewContentInsetAdjustmentBehavior { Automatic, ScrollableAxes, Never, Always }

	public class UIColor : NSObject
	{
		readonly nfloat _r, _g, _b, _a;
		readonly string _name;

		UIColor(nfloat r, nfloat g, nfloat b, nfloat a, string name = null) { _r = r; _g = g; _b = b; _a = a; _name = name; }

		public static UIColor FromRGB(int red, int green, int blue) => new UIColor(red / 255.0, green / 255.0, blue / 255.0, 1);
		public static UIColor FromRGBA(nfloat red, nfloat green, nfloat blue, nfloat alpha) => new UIColor(red, green, blue, alpha);
		/// <summary>No asset catalog ships with the stand-in: the named colour keeps only its name.</summary>
		public static UIColor FromName(string name) => new UIColor(0, 0, 0, 1, name);

		public static UIColor White => new UIColor(1, 1, 1, 1);
		public static UIColor Black => new UIColor(0, 0, 0, 1);
		public static UIColor Clear => new UIColor(0, 0, 0, 0);
		public static UIColor DarkGray => new UIColor(1 / 3.0, 1 / 3.0, 1 / 3.0, 1);
		public static UIColor LightGray => new UIColor(2 / 3.0, 2 / 3.0, 2 / 3.0, 1);
		public static UIColor Green => new UIColor(0, 1, 0, 1);

		public CGColor CGColor => new CGColor(_r, _g, _b, _a);
		/// <summary>
		/// Does nothing here, whereas UIKit sets this colour as the stroke colour of the current
		/// graphics context.
		/// </summary>
		public void SetStroke() { }
		public override string ToString() => _name ?? $"UIColor({_r:0.###}, {_g:0.###}, {_b:0.###}, {_a:0.###})";
	}

	public class UIFont : NSObject
	{
		UIFont(string name, nfloat size) { Name = name; PointSize = size; }

		public string Name { get; }
		public nfloat PointSize { get; }

		public static UIFont SystemFontOfSize(nfloat size) => new UIFont(".SFUI-Regular", size);
		public static UIFont BoldSystemFontOfSize(nfloat size) => new UIFont(".SFUI-Bold", size);
		public static UIFont FromName(string name, nfloat size) => new UIFont(name, size);
		/// <summary>
		/// This is fixed at 17 points, whereas in UIKit the body and headline styles follow the
		/// user's text-size setting.
		/// </summary>
		public static UIFont PreferredBody => new UIFont(".SFUI-Regular", 17);
		public static UIFont PreferredHeadline => new UIFont(".SFUI-Semibold", 17);
	}

	public class UIImage : NSObject
	{
		public UIImage() { }
		public UIImage(NSData data) { Data = data; }
		/// <summary>
		/// Only the name is kept and no file is read, whereas UIKit loads the image from that file.
		/// </summary>
		public UIImage(string filename) { Name = filename; }

		public string Name { get; private set; }
		public NSData Data { get; }
		public UIImageRenderingMode RenderingMode { get; private set; }

		/// <summary>No asset catalog ships with the stand-in: the image keeps the name it was asked for.</summary>
		public static UIImage FromBundle(string name) => new UIImage(name);
		public UIImage ImageWithRenderingMode(UIImageRenderingMode mode) => new UIImage(Data) { Name = Name, RenderingMode = mode };
	}

	public struct UIEdgeInsets
	{
		public nfloat Top, Left, Bottom, Right;

		public UIEdgeInsets(nfloat top, nfloat left, nfloat bottom, nfloat right) { Top = top; Left = left; Bottom = bottom; Right = right; }

		public static readonly UIEdgeInsets Zero;
		public CGRect InsetRect(CGRect rect) => new CGRect(rect.X + Left, rect.Y + Top, rect.Width - Left - Right, rect.Height - Top - Bottom);
	}

	public class UIStringAttributes : NSObject
	{
	}

	public static class UIStringDrawing
	{
		/// <summary>The page being printed, which keeps the text drawn on it.</summary>
		internal static System.Text.StringBuilder Page;

		/// <summary>Nothing is drawn (the text is kept while a page prints); the size the string would take on one line is given back.</summary>
		public static CGSize DrawString(this NSString str, CGRect rect, UIFont font)
		{
			Page?.AppendLine(str.ToString());
			return new CGSize(Math.Min(rect.Width, str.ToString().Length * font.PointSize * 0.5), font.PointSize);
		}
	}

	public class UIResponder : NSObject
	{
		public UIResponder() { }
		public UIResponder(IntPtr handle) : base(handle) { }

		internal static UIResponder FirstResponder;
		public virtual bool IsFirstResponder => FirstResponder == this;
		/// <summary>
		/// This always succeeds and takes over without calling the previous responder's
		/// ResignFirstResponder, so a text field that held focus gets no EditingDidEnd. UIKit first
		/// checks CanBecomeFirstResponder and asks the current responder to resign.
		/// </summary>
		public virtual bool BecomeFirstResponder() { FirstResponder = this; return true; }
		public virtual bool ResignFirstResponder() { if (FirstResponder == this) FirstResponder = null; return true; }
	}

	/// <summary>A view keeps its frame, subviews and flags; constraints are kept but not solved.</summary>
	public class UIView : UIResponder
	{
		readonly List<UIView> _subviews = new List<UIView>();
		readonly List<NSLayoutConstraint> _constraints = new List<NSLayoutConstraint>();
		readonly List<UIGestureRecognizer> _gestures = new List<UIGestureRecognizer>();
		CGRect _frame;

		public UIView() { }
		public UIView(CGRect frame) { _frame = frame; }
		public UIView(IntPtr handle) : base(handle) { }

		public virtual CGRect Frame { get => _frame; set => _frame = value; }
		/// <summary>
		/// Setting Bounds keeps the frame's origin, ignores the given origin and lets the centre
		/// move. In UIKit the bounds origin is kept and a size change keeps the centre fixed.
		/// </summary>
		public virtual CGRect Bounds { get => new CGRect(0, 0, _frame.Width, _frame.Height); set => _frame = new CGRect(_frame.X, _frame.Y, value.Width, value.Height); }
		public CGPoint Center
		{
			get => new CGPoint(_frame.X + _frame.Width / 2, _frame.Y + _frame.Height / 2);
			set => _frame = new CGRect(value.X - _frame.Width / 2, value.Y - _frame.Height / 2, _frame.Width, _frame.Height);
		}

		public virtual bool Hidden { get; set; }
		public nfloat Alpha { get; set; } = 1;
		public virtual UIColor BackgroundColor { get; set; }
		public UIColor TintColor { get; set; }
		public bool Opaque { get; set; }
		public bool ClipsToBounds { get; set; }
		public bool UserInteractionEnabled { get; set; } = true;
		public bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;
		public UIViewAutoresizing AutoresizingMask { get; set; }
		public nint Tag { get; set; }
		public string AccessibilityLabel { get; set; }
		public string AccessibilityHint { get; set; }
		public UIAccessibilityTrait AccessibilityTraits { get; set; }
		public CALayer Layer { get; } = new CALayer();

		public UIView Superview { get; private set; }
		public UIView[] Subviews => _subviews.ToArray();

		public virtual void AddSubview(UIView view)
		{
			// A null view or the view itself is skipped silently, whereas UIKit raises an
			// exception when a view is added to itself.
			if (view == null || view == this)
				return;
			view.RemoveFromSuperview();
			_subviews.Add(view);
			view.Superview = this;
		}

		public void AddSubviews(params UIView[] views)
		{
			foreach (var v in views ?? new UIView[0])
				AddSubview(v);
		}

		public void RemoveFromSuperview()
		{
			Superview?._subviews.Remove(this);
			Superview = null;
		}

		public void BringSubviewToFront(UIView view)
		{
			if (_subviews.Remove(view))
				_subviews.Add(view);
		}

		public void SendSubviewToBack(UIView view)
		{
			if (_subviews.Remove(view))
				_subviews.Insert(0, view);
		}

		/// <summary>Depth first, this view included, as UIKit searches.</summary>
		public UIView ViewWithTag(nint tag)
		{
			if (Tag == tag)
				return this;
			foreach (var v in _subviews)
			{
				var found = v.ViewWithTag(tag);
				if (found != null)
					return found;
			}
			return null;
		}

		public bool IsDescendantOfView(UIView view)
		{
			for (var v = this; v != null; v = v.Superview)
				if (v == view)
					return true;
			return false;
		}

		public NSLayoutConstraint[] Constraints => _constraints.ToArray();
		public void AddConstraint(NSLayoutConstraint constraint) => _constraints.Add(constraint);
		public void RemoveConstraints(NSLayoutConstraint[] constraints) { foreach (var c in constraints ?? new NSLayoutConstraint[0]) _constraints.Remove(c); }

		public UIGestureRecognizer[] GestureRecognizers => _gestures.ToArray();
		public void AddGestureRecognizer(UIGestureRecognizer recognizer) { _gestures.Add(recognizer); recognizer.View = this; }

		public NSLayoutYAxisAnchor TopAnchor => new NSLayoutYAxisAnchor(this, NSLayoutAttribute.Top);
		public NSLayoutYAxisAnchor BottomAnchor => new NSLayoutYAxisAnchor(this, NSLayoutAttribute.Bottom);
		public NSLayoutXAxisAnchor LeadingAnchor => new NSLayoutXAxisAnchor(this, NSLayoutAttribute.Leading);
		public NSLayoutXAxisAnchor TrailingAnchor => new NSLayoutXAxisAnchor(this, NSLayoutAttribute.Trailing);
		public NSLayoutDimension WidthAnchor => new NSLayoutDimension(this, NSLayoutAttribute.Width);
		public NSLayoutDimension HeightAnchor => new NSLayoutDimension(this, NSLayoutAttribute.Height);
		public UILayoutGuide SafeAreaLayoutGuide => new UILayoutGuide(this);
		public UIViewPrintFormatter ViewPrintFormatter => new UIViewPrintFormatter(this);

		/// <summary>There is no layout pass: only LayoutIfNeeded runs <see cref="LayoutSubviews"/>.</summary>
		public void SetNeedsLayout() { }
		public void LayoutIfNeeded() => LayoutSubviews();
		public virtual void LayoutSubviews() { }
		public void SetNeedsDisplay() { }
		public virtual void SizeToFit() { }

		public bool EndEditing(bool force)
		{
			if (FirstResponder is UIView v && v.IsDescendantOfView(this))
				v.ResignFirstResponder();
			return true;
		}

		/// <summary>Animations finish at once.</summary>
		public static void Animate(double duration, Action animation) => animation();
		public static void Transition(UIView withView, double duration, UIViewAnimationOptions options, Action animation, Action completion) { animation?.Invoke(); completion?.Invoke(); }
	}

	public class UILayoutGuide : NSObject
	{
		internal UILayoutGuide(UIView owner) { OwningView = owner; }
		public UIView OwningView { get; }
		/// <summary>
		/// These are the owning view's own edges with no safe-area insets, whereas UIKit's guide
		/// lies inside the view's safe area.
		/// </summary>
		public NSLayoutYAxisAnchor TopAnchor => new NSLayoutYAxisAnchor(OwningView, NSLayoutAttribute.Top);
		public NSLayoutYAxisAnchor BottomAnchor => new NSLayoutYAxisAnchor(OwningView, NSLayoutAttribute.Bottom);
		public NSLayoutXAxisAnchor LeadingAnchor => new NSLayoutXAxisAnchor(OwningView, NSLayoutAttribute.Leading);
		public NSLayoutXAxisAnchor TrailingAnchor => new NSLayoutXAxisAnchor(OwningView, NSLayoutAttribute.Trailing);
	}

	public enum NSLayoutAttribute { NoAttribute, Left, Right, Top, Bottom, Leading, Trailing, Width, Height, CenterX, CenterY }
	public enum NSLayoutRelation { LessThanOrEqual = -1, Equal = 0, GreaterThanOrEqual = 1 }

	/// <summary>Kept as data; there is no solver, frames are what the code sets.</summary>
	public class NSLayoutConstraint : NSObject
	{
		public NSLayoutConstraint(NSObject firstItem, NSLayoutAttribute firstAttribute, NSLayoutRelation relation, NSObject secondItem, NSLayoutAttribute secondAttribute, nfloat constant)
		{
			FirstItem = firstItem; FirstAttribute = firstAttribute; Relation = relation; SecondItem = secondItem; SecondAttribute = secondAttribute; Constant = constant;
		}

		public NSObject FirstItem { get; }
		public NSLayoutAttribute FirstAttribute { get; }
		public NSLayoutRelation Relation { get; }
		public NSObject SecondItem { get; }
		public NSLayoutAttribute SecondAttribute { get; }
		public nfloat Constant { get; set; }
		public bool Active { get; set; }

		/// <summary>
		/// Only the Active flag is set. UIKit also installs each constraint on the items' nearest
		/// common ancestor, so here that view's Constraints array does not list them.
		/// </summary>
		public static void ActivateConstraints(NSLayoutConstraint[] constraints) { foreach (var c in constraints) c.Active = true; }
	}

	public class NSLayoutAnchor<T> : NSObject where T : NSObject
	{
		internal NSLayoutAnchor(UIView view, NSLayoutAttribute attribute) { View = view; Attribute = attribute; }
		internal UIView View { get; }
		internal NSLayoutAttribute Attribute { get; }

		NSLayoutConstraint Make(NSLayoutRelation relation, NSLayoutAnchor<T> other, nfloat constant) => new NSLayoutConstraint(View, Attribute, relation, other?.View, other?.Attribute ?? NSLayoutAttribute.NoAttribute, constant);
		public NSLayoutConstraint ConstraintEqualTo(NSLayoutAnchor<T> anchor) => Make(NSLayoutRelation.Equal, anchor, 0);
		public NSLayoutConstraint ConstraintEqualTo(NSLayoutAnchor<T> anchor, nfloat constant) => Make(NSLayoutRelation.Equal, anchor, constant);
		public NSLayoutConstraint ConstraintGreaterThanOrEqualTo(NSLayoutAnchor<T> anchor, nfloat constant) => Make(NSLayoutRelation.GreaterThanOrEqual, anchor, constant);
	}

	public class NSLayoutXAxisAnchor : NSLayoutAnchor<NSLayoutXAxisAnchor>
	{
		internal NSLayoutXAxisAnchor(UIView view, NSLayoutAttribute attribute) : base(view, attribute) { }
	}

	public class NSLayoutYAxisAnchor : NSLayoutAnchor<NSLayoutYAxisAnchor>
	{
		internal NSLayoutYAxisAnchor(UIView view, NSLayoutAttribute attribute) : base(view, attribute) { }
	}

	public class NSLayoutDimension : NSLayoutAnchor<NSLayoutDimension>
	{
		internal NSLayoutDimension(UIView view, NSLayoutAttribute attribute) : base(view, attribute) { }
		public NSLayoutConstraint ConstraintEqualTo(nfloat constant) => new NSLayoutConstraint(View, Attribute, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, constant);
	}

	public class UIGestureRecognizer : NSObject
	{
		readonly Action _action;

		public UIGestureRecognizer() { }
		public UIGestureRecognizer(Action action) { _action = action; }

		public UIView View { get; internal set; }
		public bool Enabled { get; set; } = true;
		public bool CancelsTouchesInView { get; set; } = true;

		/// <summary>Runs the recognizer's action as a recognised gesture does.</summary>
		public virtual void Recognize() { if (Enabled) _action?.Invoke(); }
	}

	public class UITapGestureRecognizer : UIGestureRecognizer
	{
		readonly Action<UITapGestureRecognizer> _tapAction;

		public UITapGestureRecognizer(Action action) : base(action) { }
		public UITapGestureRecognizer(Action<UITapGestureRecognizer> action) { _tapAction = action; }

		public nuint NumberOfTapsRequired { get; set; } = 1;

		public override void Recognize()
		{
			base.Recognize();
			if (Enabled)
				_tapAction?.Invoke(this);
		}
	}

	public class UIControl : UIView
	{
		public UIControl() { }
		public UIControl(CGRect frame) : base(frame) { }
		public UIControl(IntPtr handle) : base(handle) { }

		public bool Enabled { get; set; } = true;

		public event EventHandler TouchUpInside;
		public event EventHandler ValueChanged;
		public event EventHandler EditingDidBegin;
		public event EventHandler EditingChanged;
		public event EventHandler EditingDidEnd;

		public void SendActionForControlEvents(UIControlEvent events)
		{
			if (events.HasFlag(UIControlEvent.TouchUpInside)) TouchUpInside?.Invoke(this, EventArgs.Empty);
			if (events.HasFlag(UIControlEvent.ValueChanged)) ValueChanged?.Invoke(this, EventArgs.Empty);
			if (events.HasFlag(UIControlEvent.EditingDidBegin)) EditingDidBegin?.Invoke(this, EventArgs.Empty);
			if (events.HasFlag(UIControlEvent.EditingChanged)) EditingChanged?.Invoke(this, EventArgs.Empty);
			if (events.HasFlag(UIControlEvent.EditingDidEnd)) EditingDidEnd?.Invoke(this, EventArgs.Empty);
		}
	}

	public class UILabel : UIView
	{
		public UILabel() { }
		public UILabel(CGRect frame) : base(frame) { }
		public UILabel(IntPtr handle) : base(handle) { }

		public virtual string Text { get; set; }
		public UIFont Font { get; set; } = UIFont.SystemFontOfSize(17);
		public UIColor TextColor { get; set; }
		public UITextAlignment TextAlignment { get; set; }
		public nint Lines { get; set; } = 1;
		public UILineBreakMode LineBreakMode { get; set; } = UILineBreakMode.TailTruncation;
		public bool AdjustsFontSizeToFitWidth { get; set; }

		/// <summary>
		/// Draws nothing, whereas UIKit draws the label's text into rect here.
		/// </summary>
		public virtual void DrawText(CGRect rect) { }

		/// <summary>Sizes to the text on one line at half the point size per character (there are no font metrics here).</summary>
		public override void SizeToFit()
		{
			var size = Font?.PointSize ?? 17;
			Frame = new CGRect(Frame.X, Frame.Y, (Text?.Length ?? 0) * size * 0.5, Math.Ceiling(size * 1.2));
		}
	}

	public class UIButton : UIControl
	{
		readonly Dictionary<UIControlState, string> _titles = new Dictionary<UIControlState, string>();

		public UIButton() { }
		public UIButton(UIButtonType type) { ButtonType = type; }
		public UIButton(CGRect frame) : base(frame) { }
		public UIButton(IntPtr handle) : base(handle) { }

		public UIButtonType ButtonType { get; }
		public UILabel TitleLabel { get; } = new UILabel();
		public UIImageView ImageView { get; } = new UIImageView();
		public UIFont Font { get => TitleLabel.Font; set => TitleLabel.Font = value; }
		public UIEdgeInsets TitleEdgeInsets { get; set; }
		public UIEdgeInsets ContentEdgeInsets { get; set; }

		public void SetTitle(string title, UIControlState forState)
		{
			_titles[forState] = title;
			if (forState == UIControlState.Normal)
				TitleLabel.Text = title;
		}

		public string Title(UIControlState state) => _titles.TryGetValue(state, out var t) ? t : (state == UIControlState.Normal ? null : Title(UIControlState.Normal));
		public string CurrentTitle => Title(UIControlState.Normal);
		/// <summary>
		/// Colours for states other than Normal are dropped, whereas UIKit keeps one per state;
		/// SetImage below does the same.
		/// </summary>
		public void SetTitleColor(UIColor color, UIControlState forState) { if (forState == UIControlState.Normal) TitleLabel.TextColor = color; }
		public void SetImage(UIImage image, UIControlState forState) { if (forState == UIControlState.Normal) ImageView.Image = image; }
		/// <summary>
		/// The image is ignored and nothing is kept, whereas UIKit stores one background image per
		/// state.
		/// </summary>
		public void SetBackgroundImage(UIImage image, UIControlState forState) { }
	}

	public class UITextField : UIControl
	{
		public delegate bool UITextFieldChange(UITextField textField, NSRange range, string replacementString);
		public delegate bool UITextFieldCondition(UITextField textField);

		public UITextField() { }
		public UITextField(CGRect frame) : base(frame) { }
		public UITextField(IntPtr handle) : base(handle) { }

		public string Text { get; set; }
		public string Placeholder { get; set; }
		public UIFont Font { get; set; }
		public UIColor TextColor { get; set; }
		public UITextAlignment TextAlignment { get; set; }
		public UIView LeftView { get; set; }
		public UITextFieldViewMode LeftViewMode { get; set; }
		public UIView InputAccessoryView { get; set; }
		public UITextAutocapitalizationType AutocapitalizationType { get; set; }
		public UIKeyboardType KeyboardType { get; set; }
		public bool SecureTextEntry { get; set; }
		public UITextFieldChange ShouldChangeCharacters { get; set; }
		public UITextFieldCondition ShouldReturn { get; set; }

		/// <summary>
		/// EditingDidBegin is raised on every call, even when the field already holds focus,
		/// whereas UIKit raises it only when editing actually begins.
		/// </summary>
		public override bool BecomeFirstResponder()
		{
			base.BecomeFirstResponder();
			SendActionForControlEvents(UIControlEvent.EditingDidBegin);
			return true;
		}

		public override bool ResignFirstResponder()
		{
			var was = IsFirstResponder;
			base.ResignFirstResponder();
			if (was)
				SendActionForControlEvents(UIControlEvent.EditingDidEnd);
			return true;
		}

		/// <summary>Types text as the keyboard does: asks ShouldChangeCharacters, then sets the text and raises EditingChanged.</summary>
		public void TypeText(string text)
		{
			if (!IsFirstResponder)
				BecomeFirstResponder();
			var old = Text ?? "";
			// The whole old text is replaced in one call with a range covering all of it, whereas
			// a keyboard asks once per keystroke with the range at the cursor. For example, typing
			// "abc" over "xy" asks once with range (0, 2) and "abc".
			if (ShouldChangeCharacters != null && !ShouldChangeCharacters(this, new NSRange(0, old.Length), text))
				return;
			Text = text;
			SendActionForControlEvents(UIControlEvent.EditingChanged);
		}
	}

	public class UISwitch : UIControl
	{
		public UISwitch() { }
		public UISwitch(CGRect frame) : base(frame) { }

		public bool On { get; set; }
		/// <summary>A change made by code sends no ValueChanged, as on iOS.</summary>
		public void SetState(bool newState, bool animated) => On = newState;
	}

	public class UIImageView : UIView
	{
		public UIImageView() { }
		public UIImageView(CGRect frame) : base(frame) { }
		public UIImageView(UIImage image) { Image = image; }

		public UIImage Image { get; set; }
	}

	public class UIActivityIndicatorView : UIView
	{
		public UIActivityIndicatorView() { Hidden = true; }
		public UIActivityIndicatorView(CGRect frame) : base(frame) { Hidden = true; }
		/// <summary>
		/// The style is not kept and every style gets a 20 by 20 point frame, whereas UIKit makes
		/// the large styles bigger.
		/// </summary>
		public UIActivityIndicatorView(UIActivityIndicatorViewStyle style) : base(new CGRect(0, 0, 20, 20)) { Hidden = true; }

		public bool HidesWhenStopped { get; set; } = true;
		public UIColor Color { get; set; }
		public bool IsAnimating { get; private set; }

		public void StartAnimating() { IsAnimating = true; Hidden = false; }
		public void StopAnimating() { IsAnimating = false; if (HidesWhenStopped) Hidden = true; }
	}

	public class UIProgressView : UIView
	{
		public UIProgressView(UIProgressViewStyle style) { }

		public float Progress { get; set; }
		public UIColor ProgressTintColor { get; set; }
		public UIColor TrackTintColor { get; set; }
		/// <summary>
		/// Nothing is clamped: UIKit pins progress to the range 0 to 1, while here a value such as
		/// 1.5 is stored as given.
		/// </summary>
		public void SetProgress(float progress, bool animated) => Progress = progress;
	}

	public class UISearchBarTextChangedEventArgs : EventArgs
	{
		public UISearchBarTextChangedEventArgs(string searchText) { SearchText = searchText; }
		public string SearchText { get; }
	}

	public class UISearchBarDelegate : NSObject
	{
		public virtual void TextChanged(UISearchBar searchBar, string searchText) { }
		public virtual void SearchButtonClicked(UISearchBar searchBar) { }
		public virtual void OnEditingStarted(UISearchBar searchBar) { }
	}

	public class UISearchBar : UIView
	{
		public UISearchBar() { }
		public UISearchBar(CGRect frame) : base(frame) { }

		public string Text { get; set; }
		public string Placeholder { get; set; }
		public UISearchBarDelegate Delegate { get; set; }

		public event EventHandler<UISearchBarTextChangedEventArgs> TextChanged;
		public event EventHandler SearchButtonClicked;
		public event EventHandler OnEditingStarted;

		public override bool BecomeFirstResponder()
		{
			var was = IsFirstResponder;
			base.BecomeFirstResponder();
			if (!was)
			{
				OnEditingStarted?.Invoke(this, EventArgs.Empty);
				Delegate?.OnEditingStarted(this);
			}
			return true;
		}

		/// <summary>Types text as the keyboard does: sets it and raises TextChanged (event and delegate).</summary>
		public void TypeText(string text)
		{
			BecomeFirstResponder();
			Text = text;
			TextChanged?.Invoke(this, new UISearchBarTextChangedEventArgs(text));
			Delegate?.TextChanged(this, text);
		}

		/// <summary>Presses the keyboard's search button.</summary>
		public void ClickSearchButton()
		{
			SearchButtonClicked?.Invoke(this, EventArgs.Empty);
			Delegate?.SearchButtonClicked(this);
		}
	}

	public class UIScrollView : UIView
	{
		public UIScrollView() { }
		public UIScrollView(CGRect frame) : base(frame) { }
		public UIScrollView(IntPtr handle) : base(handle) { }

		public CGSize ContentSize { get; set; }
		public UIEdgeInsets ContentInset { get; set; }
		public UIScrollViewContentInsetAdjustmentBehavior ContentInsetAdjustmentBehavior { get; set; }
		public bool ScrollEnabled { get; set; } = true;
	}

	public class UIBarItem : NSObject
	{
		public string Title { get; set; }
		public UIImage Image { get; set; }
		public bool Enabled { get; set; } = true;
		public nint Tag { get; set; }
		public string AccessibilityLabel { get; set; }
	}

	public enum UIBarButtonItemStyle { Plain, Bordered, Done }
	public enum UIBarButtonSystemItem { Done, Cancel, Edit, Save, Add, FlexibleSpace, FixedSpace, Compose, Reply, Action, Organize, Bookmarks, Search, Refresh, Stop, Camera, Trash, Play, Pause, Rewind, FastForward, Undo, Redo }

	public class UIBarButtonItem : UIBarItem
	{
		public UIBarButtonItem() { }
		public UIBarButtonItem(string title, UIBarButtonItemStyle style, EventHandler handler) { Title = title; Style = style; if (handler != null) Clicked += handler; }
		public UIBarButtonItem(UIImage image, UIBarButtonItemStyle style, EventHandler handler) { Image = image; Style = style; if (handler != null) Clicked += handler; }
		public UIBarButtonItem(UIBarButtonSystemItem systemItem, EventHandler handler) { SystemItem = systemItem; if (handler != null) Clicked += handler; }
		public UIBarButtonItem(UIView customView) { CustomView = customView; }

		public UIBarButtonItemStyle Style { get; set; }
		public UIBarButtonSystemItem? SystemItem { get; }
		public UIView CustomView { get; set; }
		public UIColor TintColor { get; set; }

		public event EventHandler Clicked;

		/// <summary>Taps the item: raises Clicked, or taps the custom button.</summary>
		public void Click()
		{
			if (!Enabled)
				return;
			if (Clicked != null)
				Clicked(this, EventArgs.Empty);
			else
				(CustomView as UIControl)?.SendActionForControlEvents(UIControlEvent.TouchUpInside);
		}
	}

	public enum UITabBarSystemItem { More, Favorites, Featured, TopRated, Recents, Contacts, History, Bookmarks, Search, Downloads, MostRecent, MostViewed }

	public class UITabBarItem : UIBarItem
	{
		public UITabBarItem() { }
		public UITabBarItem(string title, UIImage image, nint tag) { Title = title; Image = image; Tag = tag; }
		public UITabBarItem(string title, UIImage image, UIImage selectedImage) { Title = title; Image = image; SelectedImage = selectedImage; }
		/// <summary>
		/// The title is the enum member's name, such as "Favorites", whereas UIKit supplies its own
		/// localised title and image for a system item.
		/// </summary>
		public UITabBarItem(UITabBarSystemItem systemItem, nint tag) { Title = systemItem.ToString(); Tag = tag; }

		public UIImage SelectedImage { get; set; }
		public string BadgeValue { get; set; }
	}

	public class UINavigationItem : NSObject
	{
		public string Title { get; set; }
		public UIView TitleView { get; set; }
		public UIBarButtonItem LeftBarButtonItem { get; set; }
		public UIBarButtonItem RightBarButtonItem { get; set; }
		public UIBarButtonItem[] LeftBarButtonItems { get; set; }
		public UIBarButtonItem[] RightBarButtonItems { get; set; }
		public UIBarButtonItem BackBarButtonItem { get; set; }
	}

	public class UINavigationBar : UIView
	{
		public UIColor BarTintColor { get; set; }
		public bool Translucent { get; set; } = true;
	}

	public class UIToolbar : UIView
	{
		public UIToolbar() { }
		public UIToolbar(CGRect frame) : base(frame) { }

		public UIBarButtonItem[] Items { get; set; }
		public UIColor BarTintColor { get; set; }
		public bool Translucent { get; set; } = true;
	}

	public class UITabBar : UIView
	{
		public UIColor BarTintColor { get; set; }
		public bool Translucent { get; set; } = true;
	}

	public class UIKeyboardEventArgs : EventArgs
	{
		public CGRect FrameBegin { get; set; }
		public CGRect FrameEnd { get; set; }
		public double AnimationDuration { get; set; }
	}

	/// <summary>There is no keyboard here, so its notifications never come.</summary>
	public static class UIKeyboard
	{
		public static class Notifications
		{
			public static NSObject ObserveWillShow(EventHandler<UIKeyboardEventArgs> handler) => new NSObject();
			public static NSObject ObserveWillHide(EventHandler<UIKeyboardEventArgs> handler) => new NSObject();
		}
	}

	public enum UIUserInterfaceIdiom { Unspecified = -1, Phone, Pad }

	public class UIScreen : NSObject
	{
		public static UIScreen MainScreen { get; } = new UIScreen();
		/// <summary>A phone-sized screen of 390 by 844 points.</summary>
		public CGRect Bounds => new CGRect(0, 0, 390, 844);
	}

	public class UIDevice : NSObject
	{
		public static UIDevice CurrentDevice { get; } = new UIDevice();

		/// <summary>
		/// This is fixed, whereas UIKit reports the running system's version. CheckSystemVersion
		/// therefore compares against 17.0, so (16, 4) gives true and (17, 1) gives false.
		/// </summary>
		public string SystemVersion => "17.0";
		/// <summary>
		/// This is always Phone, even where UIKit would report Pad.
		/// </summary>
		public UIUserInterfaceIdiom UserInterfaceIdiom => UIUserInterfaceIdiom.Phone;

		public bool CheckSystemVersion(int major, int minor)
		{
			var v = new Version(SystemVersion);
			return v.Major > major || (v.Major == major && v.Minor >= minor);
		}
	}
}

using System;
using Foundation;
using UIKit;

namespace EltaTo.WebViewExtensions
{
    /// <summary>
    /// Small helpers that the web screen chains onto its values and views.
    /// </summary>
    public static class WebViewExtensions
    {
        /// <summary>
        /// Runs the block with the value and gives the value back, as Kotlin's also does.
        /// </summary>
        public static T Then<T>(this T self, Action<T> block)
        {
            block(self);
            return self;
        }

        /// <summary>
        /// The URL a web view can request: an absolute http or https address, normalised; null for
        /// anything else (relative paths, other schemes, text).
        /// </summary>
        public static NSUrl RequestUrl(this string url)
        {
            return Uri.TryCreate(url.Trim(), UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                ? new NSUrl(uri.AbsoluteUri)
                : null;
        }

        public static void ClearSubviews(this UIView view)
        {
            foreach (var subview in view.Subviews)
            {
                subview.RemoveFromSuperview();
            }
        }

        /// <summary>
        /// The view's edges, to pin it as a toolbar-like strip.
        /// </summary>
        public static ViewEdges WhenToolbar(this UIView view) => new ViewEdges(view);

        public static LayoutSide<NSLayoutDimension> Height(this UIView view) => new LayoutSide<NSLayoutDimension>(view.HeightAnchor, 0);
    }

    public class ViewEdges
    {
        private readonly UIView _view;

        public ViewEdges(UIView view)
        {
            _view = view;
        }

        public LayoutSide<NSLayoutYAxisAnchor> WhenTop() => new LayoutSide<NSLayoutYAxisAnchor>(_view.TopAnchor, 0);
        public LayoutSide<NSLayoutYAxisAnchor> WhenBottom() => new LayoutSide<NSLayoutYAxisAnchor>(_view.BottomAnchor, 0);
        public LayoutSide<NSLayoutXAxisAnchor> WhenLeading() => new LayoutSide<NSLayoutXAxisAnchor>(_view.LeadingAnchor, 0);
        public LayoutSide<NSLayoutXAxisAnchor> WhenTrailing() => new LayoutSide<NSLayoutXAxisAnchor>(_view.TrailingAnchor, 0);
    }

    /// <summary>
    /// An anchor with an offset: <c>a == b + 4</c> makes the constraint a = b + 4.
    /// </summary>
#pragma warning disable CS0660, CS0661
    public class LayoutSide<T> where T : NSObject
    {
        private readonly NSLayoutAnchor<T> _anchor;
        private readonly nfloat _constant;

        public LayoutSide(NSLayoutAnchor<T> anchor, nfloat constant)
        {
            _anchor = anchor;
            _constant = constant;
        }

        public NSLayoutConstraint EqualTo(NSLayoutAnchor<T> anchor) => _anchor.ConstraintEqualTo(anchor, _constant);

        public NSLayoutConstraint EqualTo(nfloat constant) => (_anchor as NSLayoutDimension).ConstraintEqualTo(constant);

        public static NSLayoutConstraint operator ==(LayoutSide<T> side, LayoutSide<T> other) => side._anchor.ConstraintEqualTo(other._anchor, other._constant - side._constant);

        public static NSLayoutConstraint operator !=(LayoutSide<T> side, LayoutSide<T> other) => throw new NotSupportedException("Only equal constraints are made.");

        public static LayoutSide<T> operator +(LayoutSide<T> side, nfloat offset) => new LayoutSide<T>(side._anchor, side._constant + offset);
    }
#pragma warning restore CS0660, CS0661
}

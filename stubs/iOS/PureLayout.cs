// Plain stand-in of the PureLayout binding (AutoPin... extensions on UIView) for running EltaTo off-device: records the constraints, solves nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;

namespace UIKit
{
	public enum ALEdge { Left = 1, Right, Top, Bottom, Leading, Trailing }
	public enum ALDimension { Width = 7, Height }
	public enum ALRelation { LessThanOrEqual = -1, Equal, GreaterThanOrEqual }

	/// <summary>Each call adds a constraint to the view it pins; as in PureLayout, a view pinned to its superview or to another view must already share a superview with it, else the call throws.</summary>
	public static class PureLayoutExtensions
	{
		static NSLayoutConstraint Add(UIView view, NSLayoutAttribute attribute, ALRelation relation, UIView other, NSLayoutAttribute otherAttribute, nfloat constant)
		{
			if (otherAttribute != NSLayoutAttribute.NoAttribute && (other == null || !ViewAndSuperviews(view).Any(other.IsDescendantOfView)))
				throw new InvalidOperationException($"Can't constrain views that do not share a common superview: {view} and {other}.");
			var c = new NSLayoutConstraint(view, attribute, (NSLayoutRelation)relation, other, otherAttribute, constant) { Active = true };
			view.TranslatesAutoresizingMaskIntoConstraints = false;
			view.AddConstraint(c);
			return c;
		}

		static IEnumerable<UIView> ViewAndSuperviews(UIView view)
		{
			for (var v = view; v != null; v = v.Superview)
				yield return v;
		}

		/// <summary>
		/// The inset goes in unchanged for every edge. PureLayout negates it for right, bottom and
		/// trailing edges so that it points inward: Bottom with 20 gives 20 here and -20 there.
		/// </summary>
		public static NSLayoutConstraint AutoPinEdgeToSuperviewEdge(this UIView view, ALEdge edge, nfloat inset = default, ALRelation relation = ALRelation.Equal) =>
			Add(view, (NSLayoutAttribute)edge, relation, view.Superview, (NSLayoutAttribute)edge, inset);

		/// <summary>
		/// This pins to the superview's plain edge, not to its safe-area guide as PureLayout does.
		/// </summary>
		public static NSLayoutConstraint AutoPinEdgeToSuperviewSafeArea(this UIView view, ALEdge edge, nfloat inset = default, ALRelation relation = ALRelation.Equal) =>
			Add(view, (NSLayoutAttribute)edge, relation, view.Superview, (NSLayoutAttribute)edge, inset);

		public static NSLayoutConstraint AutoPinEdge(this UIView view, ALEdge edge, ALEdge toEdge, UIView ofView, nfloat offset = default, ALRelation relation = ALRelation.Equal) =>
			Add(view, (NSLayoutAttribute)edge, relation, ofView, (NSLayoutAttribute)toEdge, offset);

		public static NSLayoutConstraint AutoSetDimension(this UIView view, ALDimension dimension, nfloat size, ALRelation relation = ALRelation.Equal) =>
			Add(view, (NSLayoutAttribute)dimension, relation, null, NSLayoutAttribute.NoAttribute, size);

		public static NSLayoutConstraint[] AutoSetDimensionsToSize(this UIView view, CGSize size) =>
			new[] { view.AutoSetDimension(ALDimension.Width, size.Width), view.AutoSetDimension(ALDimension.Height, size.Height) };

		public static NSLayoutConstraint[] AutoCenterInSuperview(this UIView view) => new[]
		{
			Add(view, NSLayoutAttribute.CenterX, ALRelation.Equal, view.Superview, NSLayoutAttribute.CenterX, 0),
			Add(view, NSLayoutAttribute.CenterY, ALRelation.Equal, view.Superview, NSLayoutAttribute.CenterY, 0)
		};
	}
}

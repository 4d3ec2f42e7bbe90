// Plain stand-in of Apple's CoreGraphics for running EltaTo off-device: geometry values only, draws nothing.
using System;
using System.Drawing;

namespace CoreGraphics
{
	public struct CGPoint
	{
		public CGPoint(nfloat x, nfloat y) { X = x; Y = y; }
		public nfloat X { get; set; }
		public nfloat Y { get; set; }
		public static readonly CGPoint Empty;
		public override string ToString() => $"{{{X}, {Y}}}";
	}

	public struct CGSize
	{
		public CGSize(nfloat width, nfloat height) { Width = width; Height = height; }
		public nfloat Width { get; set; }
		public nfloat Height { get; set; }
		public static readonly CGSize Empty;
		public override string ToString() => $"{{{Width}, {Height}}}";
	}

	public struct CGRect
	{
		public CGRect(nfloat x, nfloat y, nfloat width, nfloat height) { X = x; Y = y; Width = width; Height = height; }
		public CGRect(CGPoint location, CGSize size) : this(location.X, location.Y, size.Width, size.Height) { }

		public static readonly CGRect Empty;

		public nfloat X { get; set; }
		public nfloat Y { get; set; }
		public nfloat Width { get; set; }
		public nfloat Height { get; set; }
		public nfloat Left => X;
		public nfloat Top => Y;
		public nfloat Right => X + Width;
		public nfloat Bottom => Y + Height;
		public nfloat GetMidX() => X + Width / 2;
		public nfloat GetMidY() => Y + Height / 2;
		public CGPoint Location { get => new CGPoint(X, Y); set { X = value.X; Y = value.Y; } }
		public CGSize Size { get => new CGSize(Width, Height); set { Width = value.Width; Height = value.Height; } }

		public static implicit operator CGRect(RectangleF r) => new CGRect(r.X, r.Y, r.Width, r.Height);

		public static bool operator ==(CGRect a, CGRect b) => a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
		public static bool operator !=(CGRect a, CGRect b) => !(a == b);
		public override bool Equals(object obj) => obj is CGRect r && r == this;
		public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);
		public override string ToString() => $"{{{Location}, {Size}}}";
	}

	public class CGColor
	{
		/// <summary>
		/// Keeps only the four given components; unlike Core Graphics, no color space is attached
		/// to the color.
		/// </summary>
		public CGColor(nfloat red, nfloat green, nfloat blue, nfloat alpha) { Components = new[] { red, green, blue, alpha }; }
		public nfloat[] Components { get; }
	}
}

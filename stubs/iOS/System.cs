// Plain stand-in of Xamarin.iOS's System.nfloat (the native floating-point size of UIKit and CoreGraphics).
using System.Globalization;

namespace System
{
	public readonly struct nfloat : IComparable<nfloat>, IEquatable<nfloat>, IFormattable
	{
		/// <summary>
		/// The value is always a double, as nfloat is on 64-bit devices; 32-bit Xamarin.iOS holds a
		/// float.
		/// </summary>
		public readonly double Value;

		public nfloat(double value) { Value = value; }

		public static readonly nfloat MaxValue = double.MaxValue;
		public static readonly nfloat MinValue = double.MinValue;

		public static implicit operator nfloat(double v) => new nfloat(v);
		public static implicit operator nfloat(float v) => new nfloat(v);
		public static implicit operator nfloat(int v) => new nfloat(v);
		public static implicit operator nfloat(long v) => new nfloat(v);
		public static implicit operator double(nfloat v) => v.Value;
		public static explicit operator float(nfloat v) => (float)v.Value;
		public static explicit operator int(nfloat v) => (int)v.Value;
		public static explicit operator long(nfloat v) => (long)v.Value;

		public static nfloat operator +(nfloat a) => a;
		public static nfloat operator -(nfloat a) => -a.Value;
		public static nfloat operator +(nfloat a, nfloat b) => a.Value + b.Value;
		public static nfloat operator -(nfloat a, nfloat b) => a.Value - b.Value;
		public static nfloat operator *(nfloat a, nfloat b) => a.Value * b.Value;
		public static nfloat operator /(nfloat a, nfloat b) => a.Value / b.Value;
		public static nfloat operator %(nfloat a, nfloat b) => a.Value % b.Value;
		public static bool operator ==(nfloat a, nfloat b) => a.Value == b.Value;
		public static bool operator !=(nfloat a, nfloat b) => a.Value != b.Value;
		public static bool operator <(nfloat a, nfloat b) => a.Value < b.Value;
		public static bool operator >(nfloat a, nfloat b) => a.Value > b.Value;
		public static bool operator <=(nfloat a, nfloat b) => a.Value <= b.Value;
		public static bool operator >=(nfloat a, nfloat b) => a.Value >= b.Value;

		public int CompareTo(nfloat other) => Value.CompareTo(other.Value);
		public bool Equals(nfloat other) => Value.Equals(other.Value);
		public override bool Equals(object obj) => obj is nfloat n && Equals(n);
		public override int GetHashCode() => Value.GetHashCode();
		public override string ToString() => Value.ToString(CultureInfo.CurrentCulture);
		public string ToString(string format, IFormatProvider provider) => Value.ToString(format, provider);
	}
}

/*
 * A 2D float vector with public fields x and y, capitalised property aliases for them,
 * component-wise addition and subtraction, and exact per-component equality.
 */
using System;

namespace Alvanix.rLib
{
	public struct rVector2
	{
		public float x, y;

		public rVector2(float x, float y) { this.x = x; this.y = y; }

		public float X { get { return x; } set { x = value; } }
		public float Y { get { return y; } set { y = value; } }

		public static rVector2 operator +(rVector2 a, rVector2 b) { return new rVector2(a.x + b.x, a.y + b.y); }
		public static rVector2 operator -(rVector2 a, rVector2 b) { return new rVector2(a.x - b.x, a.y - b.y); }
		/// <summary>
		/// Exact float comparison with no tolerance; a NaN component makes a vector unequal even to
		/// itself.
		/// </summary>
		public static bool operator ==(rVector2 a, rVector2 b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(rVector2 a, rVector2 b) { return !(a == b); }
		public override bool Equals(object o) { return o is rVector2 && this == (rVector2)o; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() * 31); }
	}
}

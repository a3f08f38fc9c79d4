/*
 * A 2D integer vector with Zero and One constants and value equality.
 */
using System;

namespace Alvanix.rLib
{
	public struct rVector2i
	{
		public int x, y;

		public static readonly rVector2i Zero = new rVector2i(0, 0);
		public static readonly rVector2i One = new rVector2i(1, 1);

		public rVector2i(int x, int y) { this.x = x; this.y = y; }

		public static bool operator ==(rVector2i a, rVector2i b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(rVector2i a, rVector2i b) { return !(a == b); }
		public override bool Equals(object o) { return o is rVector2i && this == (rVector2i)o; }
		/// <summary>
		/// Shifts y into the high 16 bits before the XOR, so (1, 0) hashes to 1 and (0, 1) to
		/// 65536.
		/// </summary>
		public override int GetHashCode() { return x ^ (y << 16); }
	}
}

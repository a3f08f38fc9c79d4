/*
 * A 3D float vector with public fields, capitalised property aliases, a Zero constant and
 * component-wise subtraction.
 */
using System;

namespace Alvanix.rLib
{
	public struct rVector3
	{
		public float x, y, z;

		public static readonly rVector3 Zero = new rVector3(0, 0, 0);

		public rVector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public float X { get { return x; } set { x = value; } }
		public float Y { get { return y; } set { y = value; } }
		public float Z { get { return z; } set { z = value; } }

		/// <summary>
		/// Per component, e.g. (3, 2, 1) - (1, 1, 1) gives (2, 1, 0).
		/// </summary>
		public static rVector3 operator -(rVector3 a, rVector3 b) { return new rVector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	}
}

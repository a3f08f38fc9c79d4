/*
 * An RGBA colour built from four floats or from a packed 32-bit code.
 */
using System;

namespace Alvanix.rLib
{
	/// <summary>RGBA colour, components 0..1. Colour codes are 0xRRGGBBAA.</summary>
	public struct rVector4
	{
		public float R, G, B, A;

		public static readonly rVector4 Zero = new rVector4(0, 0, 0, 0);

		public rVector4(float r, float g, float b, float a) { R = r; G = g; B = b; A = a; }
		public rVector4(uint rgba) { this = FromIntColor(rgba); }

		public static rVector4 FromIntColor(uint rgba)
		{
			// The top byte is red and the lowest is alpha; e.g. 0xFF000080 gives R 1, G 0, B 0, A
			// 128/255, about 0.502.
			return new rVector4((rgba >> 24) / 255f, (rgba >> 16 & 0xFF) / 255f, (rgba >> 8 & 0xFF) / 255f, (rgba & 0xFF) / 255f);
		}

		public static explicit operator rVector4(uint rgba) { return FromIntColor(rgba); }
		/// <summary>
		/// The cast keeps the int's bits, so a negative int still gives a red byte of 128 or more.
		/// </summary>
		public static explicit operator rVector4(int rgba) { return FromIntColor((uint)rgba); }
	}
}

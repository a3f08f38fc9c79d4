/*
 * Integer helpers; Clamp tests min first, so if min is above max, a low value gives min.
 */
using System;

namespace Alvanix.rLib
{
	public static class rMath
	{
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : (v > max ? max : v); }
	}
}

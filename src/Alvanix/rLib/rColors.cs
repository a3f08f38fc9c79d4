/*
 * Shared colours as four floats; Transparent is black with zero alpha.
 */
using System;

namespace Alvanix.rLib
{
	public static class rColors
	{
		public static readonly rVector4 White = new rVector4(1, 1, 1, 1);
		public static readonly rVector4 Black = new rVector4(0, 0, 0, 1);
		public static readonly rVector4 Transparent = new rVector4(0, 0, 0, 0);
	}
}

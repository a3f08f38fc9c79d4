/*
 * An integer rectangle, which rGraphics uses for viewports and scissor boxes.
 */
using System;

namespace Alvanix.rLib
{
	public struct rRecti
	{
		public int x, y, width, height;

		public rRecti(int x, int y, int width, int height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public int Height { get { return height; } set { height = value; } }
		/// <summary>Exclusive edges: right = x + width, bottom = y + height.</summary>
		public int right { get { return x + width; } }
		public int bottom { get { return y + height; } }

		/// <summary>
		/// Half-open test: with x 0 and width 10, px 0 to 9 are inside and 10 is not.
		/// </summary>
		public bool IsInside(int px, int py) { return x <= px && px < right && y <= py && py < bottom; }
	}
}

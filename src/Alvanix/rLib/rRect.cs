using System;

namespace Alvanix.rLib
{
	public struct rRect
	{
		public float x, y, width, height;

		public static readonly rRect Zero = new rRect(0, 0, 0, 0);

		public rRect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		/// <summary>Position only; the size is left unset (-1), to be fitted by the user (e.g. a menu to its texts).</summary>
		public rRect(float x, float y) : this(x, y, -1, -1) { }

		public float Width { get { return width; } set { width = value; } }
		public float Height { get { return height; } set { height = value; } }
	}
}

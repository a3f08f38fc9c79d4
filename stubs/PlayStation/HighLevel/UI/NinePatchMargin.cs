// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.HighLevel.UI
{
	public struct NinePatchMargin
	{
		public int Left, Top, Right, Bottom;

		public NinePatchMargin(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
	}
}

using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// Anchor points of a rect. An At is an HPos OR-ed with a VPos (the vertical middle is 4);
	/// no HPos bit is the horizontal centre. Spellings of the same point have the same value.
	/// </summary>
	public class rAnchor
	{
		public enum At
		{
			CT = 0, TOP = CT,
			LT = 1, LeftTop = LT, TopLeft = LT, LEFT = LT,
			BaseCenter = LT,	// its callers place it by its top-left corner (StaffRoll)
			TR = 2, TopRight = TR, RIGHT = TR,
			C = 4, CC = C, Center = C, CENTER = C, MIDDLE = C, CenterMiddle = C, CenterCenter = C, MiddleCenter = C,
			LeftMiddle = 5,
			MiddleRight = 6,
			CB = 8,
			BottomRight = 10,
		}
		public enum HPos
		{
			Left = 1, Right = 2,
		}
		public enum VPos
		{
			Top = 0, Bottom = 8,
		}

		/// <summary>Where the point is across the rect: 0 left/top, 0.5 centre, 1 right/bottom.</summary>
		internal static float RateH(At at) { return ((int)at & 3) == (int)HPos.Left ? 0 : ((int)at & 3) == (int)HPos.Right ? 1 : 0.5f; }
		internal static float RateV(At at) { return ((int)at & 12) == (int)VPos.Top ? 0 : ((int)at & 12) == (int)VPos.Bottom ? 1 : 0.5f; }

		/// <summary>The rect whose x, y is its "from" point, moved so that x, y is its "to" point.</summary>
		public static rRect AnchorPos(rRect rect, At from, At to)
		{
			rect.x += (RateH(to) - RateH(from)) * rect.width;
			rect.y += (RateV(to) - RateV(from)) * rect.height;
			return rect;
		}
	}
}

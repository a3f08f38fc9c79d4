// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.HighLevel.UI
{
	public struct UIColor
	{
		public float R, G, B, A;

		public UIColor(float r, float g, float b, float a) { R = r; G = g; B = b; A = a; }
	}
}

// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.HighLevel.UI
{
	/// <summary>The layout a widget is built for; the game's files name it both ways.</summary>
	public enum LayoutOrientation
	{
		Horizontal,
		Vertical,
		Landscape = Horizontal,
		Portrait = Vertical,
	}
}

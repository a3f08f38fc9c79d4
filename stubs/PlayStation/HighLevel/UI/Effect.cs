// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.HighLevel.UI
{
	/// <summary>A show or hide animation. Nothing is drawn, so it takes no time: a dialog shows and hides at once.</summary>
	public class Effect
	{
	}
}

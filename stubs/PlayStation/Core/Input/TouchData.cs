// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.Core.Input
{
	/// <summary>X and Y run from -0.5 to 0.5 across the screen, left to right and top to bottom.</summary>
	public struct TouchData
	{
		public int ID;
		public TouchStatus Status;
		public float X, Y;
	}
}

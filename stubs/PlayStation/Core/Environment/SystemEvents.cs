// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.Core.Environment
{
	public static class SystemEvents
	{
		/// <summary>Calls of CheckEvents so far: the number of the frame being run.</summary>
		internal static int Frame { get; private set; }

		/// <summary>Stand-in only: set once the input file's quit line is reached; the program then ends its loop.</summary>
		public static bool ExitRequested { get { return InputScript.Quit; } }

		/// <summary>Called once a frame: takes the next frame's input.</summary>
		public static void CheckEvents()
		{
			InputScript.Step(++Frame);
		}
	}
}

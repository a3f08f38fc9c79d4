// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.Core.Input
{
	/// <summary>The pad: pressed by the input file (see InputScript); the sticks stay centred.</summary>
	public static class GamePad
	{
		public static GamePadData GetData(int deviceIndex)
		{
			GamePadButtons now = InputScript.Buttons, prev = InputScript.ButtonsPrev;
			return new GamePadData { Buttons = now, ButtonsDown = now & ~prev, ButtonsUp = prev & ~now };
		}
	}
}

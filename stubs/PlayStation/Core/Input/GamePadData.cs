// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.Core.Input
{
	public struct GamePadData
	{
		public GamePadButtons Buttons, ButtonsDown, ButtonsUp;
		public float AnalogLeftX, AnalogLeftY, AnalogRightX, AnalogRightY;
	}
}

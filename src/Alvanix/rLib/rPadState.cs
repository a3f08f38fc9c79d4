using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// Pad buttons as bits, in the host pad's order (Sce GamePadButtons).
	/// </summary>
	[Flags]
	public enum rPadState
	{
		DPadLeft = 1 << 0,
		DPadUp = 1 << 1,
		DPadRight = 1 << 2,
		DPadDown = 1 << 3,
		Square = 1 << 4,
		Cross = 1 << 5,
		Circle = 1 << 6,
		Triangle = 1 << 7,
		LeftTrigger = 1 << 8,
		RightTrigger = 1 << 9,
		Start = 1 << 10,
		Select = 1 << 11,
	}
}

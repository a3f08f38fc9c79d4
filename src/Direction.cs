using System;

namespace JaldaVel
{
	/// <summary>
	/// Eight ways, clockwise from Up, in the order of CharacterBase.AROUND_STEP; -1 means none.
	/// </summary>
	public enum Direction
	{
		Up,
		UpRight,
		Right,
		DownRight,
		Down,
		DownLeft,
		Left,
		UpLeft,
	}
}

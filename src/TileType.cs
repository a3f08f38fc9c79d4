using System;

namespace JaldaVel
{
	/// <summary>
	/// Bit flags of a map tile; None is solid rock, Wall a pillar inside a room.
	/// </summary>
	[Flags]
	public enum TileType
	{
		None = 0,
		Land = 1,
		Water = 2,
		Room = 4,
		Wall = 8,
	}
}

using System;

namespace JaldaVel
{
	/// <summary>
	/// Bit flags of a map tile; None and Wall are solid rock, which the generator also puts in rooms as pillars.
	/// </summary>
	[Flags]
	public enum TileType
	{
		None = 0,
		Land = 1,
		Water = 2,
		Room = 4,
		Wall = None,
	}
}

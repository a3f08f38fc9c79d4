using System;

namespace JaldaVel
{
	/// <summary>
	/// Tile queries on a map (MapData).
	/// </summary>
	public interface IMapData
	{
		bool IsWall(TilePos p);
		bool IsRoad(TilePos p);
		bool IsInRoom(TilePos p);
	}
}

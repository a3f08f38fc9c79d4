/*
 * Holds a dungeon floor as a grid of tile-type flags indexed [x, y], with a parallel grid of
 * per-tile reservations, and answers per-tile questions by testing those flags. DungeonMapData
 * adds the room layout, a footprint set and a renderer. Build it, call Initialize(map, roomList)
 * to adopt the grid and rooms and index the land and water tiles, then call Create to build the
 * renderer. Room numbers are indices into the room list, and -1 means outside every room.
 * Footprint and visibility changes only raise a flag, and the next Update consumes it with one
 * redraw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// One room's bounding rect, the set of tiles inside it, and its gate tiles. IsInRoomSight and
	/// GetRoomSightNo count gate tiles as seen from a room.
	/// </summary>
	public class RoomData
	{
		public rRecti roomRect;
		public HashSet<TilePos> roomPosSet = new HashSet<TilePos>();
		public List<TilePos> gateList = new List<TilePos>();
	}

	public class MapData : IMapData, IDisposable
	{
		/// <summary>
		/// Width is the first array dimension, which is why every lookup is written Tiles[x, y].
		/// Both sizes throw once Dispose has nulled Tiles.
		/// </summary>
		public int Width { get { return Tiles.GetLength(0); } }
		public int Height { get { return Tiles.GetLength(1); } }

		/// <summary>
		/// Same size as Tiles. True means the tile was claimed by ReserveTile, and IsAvailable
		/// returns the inverse.
		/// </summary>
		private bool[,] TileReserved {get; set;}
		public TileType[,] Tiles { get; protected set; }
		public List<iMapObject> Stairs { get; set; }

		public MapData()
		{
			Stairs = new List<iMapObject>();
		}

		public MapData(int w, int h) : this()
		{
			Initialize(w, h);
		}

		~MapData()
		{
			Dispose();
		}

		/// <summary>
		/// Allocates a new grid of default tiles and a new reservation grid, dropping any previous
		/// ones.
		/// </summary>
		public bool Initialize(int w, int h)
		{
			Tiles = new TileType[w, h];
			TileReserved = new bool[w, h];
			return true;
		}

		/// <summary>
		/// Keeps the reservation grid in step with Tiles: it is allocated if missing, reallocated
		/// if the sizes differ, and cleared if they match. If Tiles is null, nothing changes.
		/// </summary>
		protected bool Initialize()
		{
            if (Tiles != null)
            {
                if (TileReserved == null)
                {
                    TileReserved = new bool[Tiles.GetLength(0), Tiles.GetLength(1)];
                }
                else if (TileReserved.GetLength(0) != Tiles.GetLength(0) ||
                    TileReserved.GetLength(1) != Tiles.GetLength(1))
                {
                    TileReserved = new bool[Tiles.GetLength(0), Tiles.GetLength(1)];
                }
                else
                {
                    ClearTileReserved();
                }
            }
            return true;
		}

		/// <summary>
		/// After this, Width, Height and every tile query throw until Tiles is set again.
		/// </summary>
		public virtual void Dispose()
		{
			Tiles = null;
			TileReserved = null;
		}

		#region iMap

		/// <summary>
		/// マス目から描画用の座標を返す
		/// </summary>
		/// <returns>The render position.</returns>
		public virtual rVector2 GetRenderPos(TilePos p)
		{
			// Cells are 48 pixels and the +24 puts the point at the cell centre, e.g. tile (2,3)
			// maps to (120, 168).
			return new rVector2(p.x * 48 + 24f, p.y * 48 + 24f);
		}

		// タイルタイプごとの判定
		public virtual bool IsWalkArea(TilePos p)
		{
			// HasFlag accepts Land combined with other flags, whereas IsRoad requires exactly
			// Land. A tile with Land plus another flag is therefore walkable but not a road.
			return (Tiles[p.x, p.y].HasFlag(TileType.Land));
		}
		public virtual bool IsFlyArea(TilePos p)
		{
			return (Tiles[p.x, p.y].HasFlag(TileType.Land) || Tiles[p.x, p.y].HasFlag(TileType.Water));
        }
		public bool IsInMap(TilePos p)
		{
			// No other query checks bounds, so test positions that may lie off the grid here
			// first.
			return (0 <= p.x && p.x < Width) && (0 <= p.y && p.y < Height);
		}
		public bool IsRoad(TilePos p)
		{
			return Tiles[p.x, p.y] == TileType.Land;
		}
		public bool IsWall(TilePos p)
		{
			// Equality test, so a Wall tile carrying extra flags is not reported as a wall.
			return Tiles[p.x, p.y] == TileType.Wall;
        }
		public bool IsWater(TilePos p)
		{
			return Tiles[p.x, p.y].HasFlag(TileType.Water);
		}
        public bool IsLand(TilePos p)
        {
            return Tiles[p.x, p.y].HasFlag(TileType.Land);
        }
		/// <summary>
		/// In the base map every tile counts as inside a room; DungeonMapData replaces this with a
		/// Room flag test.
		/// </summary>
		public virtual bool IsInRoom(TilePos p)
		{
			return true;
		}

		public bool IsAvailable(TilePos p) { return TileReserved[p.x, p.y] == false; }

		public void ReserveTile(TilePos p)
		{
			TileReserved[p.x, p.y] = true;
		}

		public void PutOffTile(TilePos p)
		{
			TileReserved[p.x, p.y] = false;
        }

		public void ClearTileReserved()
		{
			Array.Clear(TileReserved, 0, TileReserved.Length);
		}

		public virtual int GetRoomNo(TilePos p)
		{
			// In the base map every tile is room 0; the override returns -1 outside rooms.
			return 0;
		}
		public int GetRoomNo(int x, int y)
		{
			// The ints are narrowed to short before the lookup.
			return GetRoomNo(new TilePos() { x = (short)x, y = (short)y });
		}
		#endregion iMap
	}

	public class DungeonMapData : MapData, rIActor, rIRenderer
	{
		/// <summary>
		/// Set only by Initialize(map, roomList). RoomNum, PoleNum and every room lookup throw
		/// before that call.
		/// </summary>
		List<RoomData> _roomList;
		DungeonMapRenderer _mapRenderer;

		public DungeonPlayerCharacter Owner { get; protected set; }

		public rIRenderer Renderer { get { return this; } }
		/// <summary>
		/// Created by Initialize, so SetFootMap throws before it. Re-adding a tile that is already
		/// stored still requests a redraw.
		/// </summary>
		public HashSet<TilePos> FootMap {get; private set;}
		public void SetFootMap(TilePos pos)
		{
			FootMap.Add(pos);
			_isFootMapUpdate = true;
		}

		public bool IsGraspMap
		{
			get { return _isGraspMap; }
			set
			{
				// The |= keeps a redraw requested earlier, and only an actual change of value adds
				// one; setting true when already true leaves the flag unchanged.
				_isFootMapUpdate |= _isGraspMap != value;
				_isGraspMap = value;
			}
		}
		public bool IsGraspItem
		{
			get { return _isGraspItem; }
			set
			{
				_isFootMapUpdate |= _isGraspItem != value;
				_isGraspItem = value;
			}
		}
		public bool IsGraspEnemy
		{
			get { return _isGraspEnemy; }
			set
			{
				_isFootMapUpdate |= _isGraspEnemy != value;
				_isGraspEnemy = value;
			}
		}
		bool _isGraspMap, _isGraspItem, _isGraspEnemy;

		bool _isFootMapUpdate = false;

		public List<TilePos> LandSet { get; private set;}
		public List<TilePos> WaterSet { get; private set;}

		public int RoomNum { get { return _roomList.Count; } }

		/// <summary>
		/// Counts, room by room, the tiles in each room set whose type is exactly Wall. A tile
		/// listed in two rooms is counted twice.
		/// </summary>
		public int PoleNum 
		{ 
			get 
			{
				int sum = 0;
				_roomList.ForEach(r => sum += r.roomPosSet.Count(p => Tiles[p.x,p.y] == TileType.Wall));
				return sum;
			}
		}

		public DungeonMapData()
		{
			LandSet = new List<TilePos>();
			WaterSet = new List<TilePos>();
		}

		~DungeonMapData()
		{
			Dispose();
		}

		public bool Initialize(TileType[,] map, List<RoomData> roomList)
		{
			// Tiles must be assigned before the base Initialize runs, so that the reservation grid
			// is sized to this map.
			Tiles = map;
			_roomList = roomList;

			Initialize();

			// 足跡用のマップ
			FootMap = new HashSet<TilePos>();

			// 地面と水辺のリストを作っておく
			for (short y = 0; y < Height; ++y)
			{
				for (short x = 0; x < Width; ++x)
				{
					if (Tiles[x, y].HasFlag(TileType.Land))	{ LandSet.Add(new TilePos(x, y));}
					else if (Tiles[x,y].HasFlag(TileType.Water)) { WaterSet.Add(new TilePos(x, y)); }
				}
			}

			return true;
		}

		public bool Create(DungeonPlayerCharacter player, DungeonCharacterManager cm, MapObjectManager om)
		{
			Owner = player;

			// Update, TurnUpdate and Render all go through this renderer.
			_mapRenderer = new DungeonMapRenderer(player, this, cm, om);
			_mapRenderer.Create();

			return true;
		}

		/// <summary>
		/// The renderer is released first, then the lists are emptied, then the base class nulls
		/// both grids. The finalizer runs this same path.
		/// </summary>
		public override void Dispose()
		{
			if (_mapRenderer != null)
			{
				_mapRenderer.Dispose();
				_mapRenderer = null;
			}

			LandSet.Clear();
			WaterSet.Clear();
			Stairs.Clear();

			base.Dispose();
		}

		public void Update(float delta)
		{
			// Several footprint or visibility changes within one frame lead to a single redraw of
			// both the map and the objects.
			if (_isFootMapUpdate)
			{
				_mapRenderer.UpdateMap();
				_mapRenderer.UpdateObject();
				_isFootMapUpdate = false;
			}
		}

		public void TurnUpdate()
		{
			// Unlike Render, there is no null check, so Create must have run first.
			_mapRenderer.UpdateObject();
		}

		public void Render()
		{
			if (_mapRenderer != null) _mapRenderer.Render();
		}

		#region IMapData

		public override bool IsWalkArea(TilePos p)
		{
			return (base.IsWalkArea(p));
		}
		public override bool IsFlyArea(TilePos p)
		{
            return (base.IsFlyArea(p));
        }
		public override bool IsInRoom(TilePos p)
		{
			return (Tiles[p.x, p.y].HasFlag(TileType.Room));
		}

		public bool IsInRoomSight(TilePos p)
		{
			if (IsInRoom(p)) return true;
			// A gate of any room qualifies, not just one belonging to a room containing p. The
			// check is a linear scan over all rooms.
			return _roomList.Exists(r => r.gateList.Exists(p2 => p2 == p));
		}

		public override int GetRoomNo(TilePos pos)
		{
			if (IsInRoom(pos))
			{
				// Returns the first room whose tile set holds pos, or -1 when the Room flag is set
				// but no set contains the tile.
				return _roomList.FindIndex(r => r.roomPosSet.Contains(pos));
			}
			return -1;
		}

		public int GetRoomSightNo(TilePos pos)
		{
			if (IsInRoom(pos)) return GetRoomNo(pos);

			// A walkable tile outside a room takes the room of the first neighbour in UDLR_STEP
			// order that lies in a room. For example, a gate one step from a tile of room 2
			// returns 2.
			if (IsWalkArea(pos))
			{
				int tmp;
				foreach (var vec in CharacterBase.UDLR_STEP)
				{
					if (0 <= (tmp = GetRoomNo(pos + vec))) return tmp;
				}
			}
			return -1;
		}
		public int GetRoomSightNo(int x, int y)
		{
			return GetRoomSightNo(new TilePos() { x = (short)x, y = (short)y });
		}
		#endregion IMapData

		public rRecti GetRoomRect(int roomno)
		{
			// An out-of-range number gives an empty rect here, while the list getters below return
			// null.
			if (roomno < 0 || _roomList.Count <= roomno) return new rRecti(0, 0, 0, 0);
			return _roomList[roomno].roomRect;
		}

		public List<TilePos> GetGateList(int roomno)
		{
			if (roomno < 0 || _roomList.Count <= roomno) return null;
			return _roomList[roomno].gateList;
        }

		public HashSet<TilePos> GetRoomPosList(int roomno)
		{
			if (roomno < 0 || _roomList.Count <= roomno) return null;
			return _roomList[roomno].roomPosSet;
		}
		public TilePos[] GetRoomSightPosList(int roomno)
		{
			if (roomno < 0 || _roomList.Count <= roomno) return null;
			// Room tiles come first, followed by the gates, so the length is the sum of both
			// counts.
			TilePos[] ret = new TilePos[_roomList[roomno].roomPosSet.Count + _roomList[roomno].gateList.Count];
			int idx = 0;
			foreach (var p in _roomList[roomno].roomPosSet) ret[idx++] = p;
			foreach (var p in _roomList[roomno].gateList) ret[idx++] = p;
			return ret;
		}
	}

}

/*
 * Provides grid coordinates and character lookups on the dungeon map. TilePos is a value type of
 * two shorts with vector arithmetic, sign normalization and distance helpers, and its arithmetic
 * casts results back to short. MapManager holds the character manager, map object manager and map
 * set by Initialize, which must run before any query. It answers what lies under a character,
 * directly in front of it, along its facing line, or around it.
 */
using System;
using System.Collections.Generic;

namespace JaldaVel
{
	//------------------------------------------------------------------------
	// 座標値
	//------------------------------------------------------------------------
	public struct TilePos
	{
		public short x;
		public short y;

		public static TilePos Zero = new TilePos(){x=0, y=0};
		public static TilePos One = new TilePos(){x=1, y=1};
		public static TilePos OneMinus = new TilePos(){x=-1, y=-1};
		public static TilePos X1 = new TilePos(){x=1,y=0};
		public static TilePos Y1 = new TilePos(){x=0,y=1};

		public TilePos( int x, int y )
		{
			this.x = (short)x;
			this.y = (short)y;
		}

		// 符号化
		public static TilePos Normalize( TilePos p )
		{
			// Works on a copy, since the struct is passed by value. Each nonzero component becomes
			// its sign; for example, (-3,5) gives (-1,1).
			if( p.x != 0 ){
				p.x /= Math.Abs(p.x);
			}
			if( p.y != 0 ){
				p.y /= Math.Abs(p.y);
			}
			return p;
		}

		public override bool Equals(object o)
		{
			return o is TilePos ? Equals((TilePos)o) : false;
		}
		public bool Equals(TilePos p)
		{
			return x == p.x && y == p.y;
		}

		public override int GetHashCode()
		{
			// x fills the upper 16 bits and y is added below. A negative y borrows from the x
			// part, so different positions can share a hash, but equal positions always match.
			return ( x << 16 ) + y;
		}

		/// <summary>
		/// Chebyshev distance, where a diagonal move counts as one step; for example, (3,-5) gives
		/// 5.
		/// </summary>
		public int GetStepNum()
		{
			return Math.Max(Math.Abs(x), Math.Abs(y));
		}

		/// <summary>
		/// Returns the step count only when pos lies on the same row, column or diagonal, and -1
		/// otherwise. For example, from (0,0) to (3,-3) gives 3, to (3,2) gives -1, and to itself
		/// gives 0.
		/// </summary>
		public int GetLinearLength( TilePos pos )
		{
			TilePos dp = pos - this;
			if ( dp.x == 0 ){
				return Math.Abs( dp.y );
			}
			if ( dp.y == 0 ){
				return Math.Abs( dp.x );
			}
			int len_x = Math.Abs(dp.x);
			int len_y = Math.Abs(dp.y);
			if ( len_x == len_y ){
				return len_x;
			}
			return -1;
		}

		/// <summary>
		/// Mutating counterpart of the static Normalize.
		/// </summary>
		public void Normalize()
		{
			if( x != 0 ){
				x /= Math.Abs(x);
			}
			if( y != 0 ){
				y /= Math.Abs(y);
			}
		}

		/// <summary>
		/// Sums are cast back to short and wrap outside -32768..32767.
		/// </summary>
		public static TilePos operator +( TilePos a, TilePos b )
		{
			return new TilePos() { x = (short)(a.x+b.x), y = (short)(a.y+b.y) };
		}
		public static TilePos operator -( TilePos a, TilePos b )
		{
			return new TilePos() { x = (short)(a.x-b.x), y = (short)(a.y-b.y) };
		}
		public static TilePos operator *( TilePos a, int m )
		{
			return new TilePos() { x = (short)(a.x*m), y = (short)(a.y*m) };
		}
		public static TilePos operator -( TilePos a )
		{
			return new TilePos() { x = (short)(-a.x), y = (short)(-a.y) };
		}
		public static bool operator ==( TilePos a, TilePos b )
		{
			return a.x == b.x && a.y == b.y;
		}
		public static bool operator !=( TilePos a, TilePos b )
		{
			return a.x != b.x || a.y != b.y;
		}

		public override string ToString()
		{
			return string.Format("({0},{1})", x,y);
		}
	}


	//------------------------------------------------------------------------
	// マップ管理
	//------------------------------------------------------------------------
	public class MapManager
	{
		public CharacterManager<CharacterBase> CharaManager
		{
			get;
			set;
		}

		public MapObjectManager MapObjectManager
		{
			get;
			set;
		}

		public MapData Map
		{
			get;
			set;
		}


		public MapManager()
		{
		}

		public void Initialize( CharacterManager<CharacterBase> cm, MapData map, MapObjectManager om )
		{
			this.CharaManager = cm;
			this.MapObjectManager = om;
			this.Map = map;
		}

		// 足場の取得
		public MapObjectBase GetFootObject( CharacterBase c )
		{
			return MapObjectManager.GetObjectAtPos( c.Pos );
		}

		// 前キャラ
		public CharacterBase GetFrontCharacter( CharacterBase c )
		{
			// Reports no character in front when movement in the facing direction is not allowed.
			if ( !c.CanProgress(c.Dir) ){
				return null;
			}
			TilePos np = c.DirectionPos( c.Dir );
			return CharaManager.GetObjectAtPos( np );
		}

		// 先キャラ
		public CharacterBase GetForwardCharacter( CharacterBase c )
		{
			TilePos hitPos;
			return GetForwardCharacter( c, out hitPos );
		}
		public CharacterBase GetForwardCharacter( CharacterBase c, out TilePos oHitpos )
		{
			// Starts at the adjacent tile and advances by the facing step. The loop ends at a
			// wall, outside the map, or at a character not marked IsNoTargeting, and leaves
			// oHitpos at that stopping tile. hitChara is reset on each pass, so a skipped
			// untargetable character is never returned.
			oHitpos = c.DirectionPos( c.Dir );
			CharacterBase hitChara = null;
			TilePos step = c.DirectionStep(c.Dir);
			while ( !Map.IsWall(oHitpos) && Map.IsInMap(oHitpos) && ((hitChara = CharaManager.GetObjectAtPos( oHitpos )) == null || hitChara.Status.IsNoTargeting) )
			{
				hitChara = null;
				oHitpos += step;
			}
			return hitChara;
		}

		public IEnumerable<CharacterBase> GetNeighborCharacter( CharacterBase c )
		{
			foreach( TilePos tp in CharacterBase.AROUND_STEP )
			{
				CharacterBase chara = CharaManager.GetObjectAtPos( c.Pos + tp );
				if ( chara != null ){
					yield return chara;
				}
			}
		}

		public IEnumerable<CharacterBase> GetRoommateCharacter( CharacterBase c )
		{
			foreach( CharacterBase chara in GetNeighborCharacter(c) )
			{
				yield return chara;
			}
			// A character with a negative BelongRoomNo gets only its neighbors. Otherwise,
			// same-room characters more than one step away are added, which excludes c itself and
			// the adjacent characters already yielded.
			if( 0 <= c.BelongRoomNo )
			{
				foreach( CharacterBase chara in CharaManager.GetEnumerable() )
				{
					if ( chara.BelongRoomNo == c.BelongRoomNo && 1 < (chara.Pos-c.Pos).GetStepNum() ){
						yield return chara;
					}
				}
			}
		}

	}
}

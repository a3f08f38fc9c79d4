/*
 * Abstract map character that keeps a tile position and an eased render position, spends action
 * points across turns, and resolves movement, swapping, pathing steps, attacks and defense. It
 * reaches the map and the character registry through MapManager, so Init must supply MapManager
 * before any method reads Map, CharaManager or the foot and neighbor queries. A move changes Pos
 * at once and starts two easings. Update then advances them each frame, writing RenderPos and the
 * renderer position until both finish. A disguise, either a second renderer or an icon sprite,
 * replaces the normal renderer for drawing and follows every RenderPos change. Turns run through
 * the abstract Turn iterator, bracketed by StartTurn and FinishTurn.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using JaldaVel.Sound;

using Alvanix.rLib;

using JaldaVel.Data;

namespace JaldaVel {
	/// <summary>
	/// BaseCharacter
	/// </summary>
	public abstract class CharacterBase : ITurnUnit<bool>, iMapObject, Alvanix.rLib.rIActor, Alvanix.rLib.rIRenderer, IDisposable {
		public int ID { get; protected set; }
		public int Priority { get; set; }
		public string Name { get; protected set; }
		
		protected MapManager MapManager { get; set; }
		
		public ObjectType Type { get; protected set; }
		public Team Team { get; protected set; }
		public virtual CharacterStatus Status { get; protected set; }
		
		public TilePos Pos {
			get { return _pos; }
			protected set { _pos = value; }
		}
		/// <summary>
		/// Backing field that MoveStep writes directly, so the tile changes without going through
		/// the Pos setter.
		/// </summary>
		protected TilePos _pos;
		
		public Alvanix.rLib.rVector2 Size;
		
		/// <summary>
		/// Setting the render position also moves the disguise (a renderer, or a sprite using the
		/// tile row for depth so characters lower on the map draw in front).
		/// </summary>
		public Alvanix.rLib.rVector2 RenderPos {
			get { return _renderPos; }
			protected set {
				_renderPos = value;
				if( _mimicRenderer != null ) {
					_mimicRenderer.SetPosition( value );
				}
				if( _mimicSprite != null ) {
					_mimicSprite.Matrix.M41 = value.x;
					_mimicSprite.Matrix.M42 = value.y;
					_mimicSprite.Matrix.M43 = (-5000 + Pos.y);
				}
			}
		}
		private Alvanix.rLib.rVector2 _renderPos;
		
		public int BelongRoomNo { get; protected set;	}
		public float Alpha { get; set; }
		public MoveType MoveType { get; set; }
		public Direction Dir { get; protected set;	}
		
		public bool IsValid { get; set; }
		public bool IsFixPos { get; protected set;	}
		
		public bool IsTurnEnd { get; protected set; }
		public int TurnNum { get; protected set; }
		
		/// <summary>
		/// Countdown in seconds that Update lowers every frame and WaitForSeconds arms; _wait marks
		/// that a wait is in progress.
		/// </summary>
		private float _waittime = -1;
		private bool  _wait;
		 
		protected float _moveStep;
		
		private Alvanix.rLib.rEasing _posXEase = new Alvanix.rLib.rEasing();
		private Alvanix.rLib.rEasing _posYEase = new Alvanix.rLib.rEasing();
		protected Alvanix.rLib.rEasing _alphaEase = new Alvanix.rLib.rEasing();
		
		protected bool _move;
		public virtual bool IsMove { get { return _move; } }
		
		public float Speed { get; set; }
		
		/// <summary>
		/// Neighbours are found by offsetting the AROUND_STEP index from Dir, and the +8 in LeftPos
		/// keeps the index non-negative. With Dir at index 4 (step 0,1), forward uses index 4, left
		/// index 2 (1,0), right index 6 (-1,0) and backward index 0 (0,-1).
		/// </summary>
		public TilePos ForwardPos {
			get { return _pos + AROUND_STEP[(int)Dir]; }
		}
		public TilePos LeftPos {
			get { return _pos + AROUND_STEP[((int)Dir + 8 - 2) % 8]; }
		}
		public TilePos RightPos {
			get { return _pos + AROUND_STEP[((int)Dir + 2) % 8]; }
		}
		public TilePos BackwardPos {
			get { return _pos + AROUND_STEP[((int)Dir + 4) % 8]; }
		}

		public iMapObject FootObject {
			get { return MapManager.GetFootObject(this); }
		}
		public CharacterBase FrontCharacter {
			get { return MapManager.GetFrontCharacter(this); }
		}
		public CharacterBase ForwardCharacter {
			get { return MapManager.GetForwardCharacter(this); }
		}
		public IEnumerable<CharacterBase> NeighborCharacter {
			get { return MapManager.GetNeighborCharacter(this); }
		}
		public IEnumerable<CharacterBase> RoommateCharacter {
			get { return MapManager.GetRoommateCharacter(this); }
		}
		public CharacterBase GetForwardCharacter(out TilePos oHitpos) {
			return MapManager.GetForwardCharacter(this, out oHitpos);
		}
		
		
		/// <summary>
		/// Points that StartTurn raises by 100 each turn and CanActionOnTheTurn spends ActionWait
		/// at a time; FinishTurn keeps only the remainder.
		/// </summary>
		protected int _actionPoint;
		
		/// <summary>
		/// Listed clockwise from up, and every lookup here uses index i as the step for the
		/// direction cast from i, which the modulo-8 rotations rely on.
		/// </summary>
		public static readonly TilePos[] AROUND_STEP = { 
			new TilePos{ x=0, y=-1 },
			new TilePos{ x=1, y=-1 },
			new TilePos{ x=1, y=0 },
			new TilePos{ x=1, y=1 },
			new TilePos{ x=0, y=1 },
			new TilePos{ x=-1, y=1 },
			new TilePos{ x=-1, y=0 },
			new TilePos{ x=-1, y=-1 },
		};
		public static readonly TilePos[] UDLR_STEP = {
			new TilePos{ x=0, y=-1 },
			new TilePos{ x=1, y=0 },
			new TilePos{ x=0, y=1 },
			new TilePos{ x=-1, y=0 },
		};
		/// <summary>
		/// Indexed as [x+1, y+1] by a step whose components are in -1..1; the centre holds -1 for a
		/// zero step, which SetDirection ignores.
		/// </summary>
		public static readonly Direction[,] DIR_MAP = new Direction[,] {
			{ Direction.UpLeft, Direction.Left, Direction.DownLeft },
			{ Direction.Up, (Direction)(-1), Direction.Down },
			{ Direction.UpRight, Direction.Right, Direction.DownRight },
		};
		
		
		public Alvanix.rLib.rCamera AttachCamera { get; set; }
		public Alvanix.rLib.rIRenderer Renderer { get { return this; } }

		protected ICharacterRenderer _renderer;
		protected ICharacterRenderer _mimicRenderer;
		protected rSprite _mimicSprite;
		protected CutSprite _iconCut;

		/// <summary>
		/// A disguise renderer, when present, takes over the animation and movement calls from the
		/// normal one.
		/// </summary>
		public virtual ICharacterRenderer CurrentRenderer {
			get {
				if( _mimicRenderer != null ) {
					return _mimicRenderer;
				}
				return _renderer;
			}
		}
		public virtual ICharacterRenderer CharacterRenderer { get { return _renderer; } }

		public virtual Bae Visual { get { return _visual; } }
		protected Bae _visual = new Bae();
		
		public float AnimeSpeed { get; set; }
		
		public bool IsMimic { get { return _mimicRenderer != null || _mimicSprite != null; } }

		public CharacterManager<CharacterBase> CharaManager { get { return MapManager.CharaManager; } }
		public MapObjectManager MapObjectManager { get { return MapManager.MapObjectManager; } }
		
		public MapData Map { get { return MapManager.Map; } }
		
		public FunctionForCharacter LastFunction { get; set; }

		public virtual bool IsSilentMode {
			get { return false; }
			set { }
		}

		/// <summary>
		/// Reading this property spends points: it returns true and deducts ActionWait only when
		/// enough points remain, so each true read is one action. With ActionWait 50, a fresh 100
		/// points allow two true reads.
		/// </summary>
		public bool CanActionOnTheTurn {
			get {
				if( _actionPoint < Status.ActionWait ) {
					return false;
				}
				_actionPoint -= Status.ActionWait;
				return true;
			}
		}
		public CharacterBase( int id ) {
			ID = id;
			
			Dir = Direction.Down;

			_posXEase.SetEaseType( Alvanix.rLib.EasingType.QuadOut );
			_posYEase.SetEaseType( Alvanix.rLib.EasingType.QuadOut );
			_alphaEase.SetEaseType( Alvanix.rLib.EasingType.QuartOut );

			MoveType = MoveType.Land;

			Alpha = 1;
			AnimeSpeed = 1;

			IsValid = true;
			IsSilentMode = false;
		}
		~CharacterBase() {
			Dispose();
		}

		public virtual void Init( MapManager mapManager, CutSprite iconCut ) {
			MapManager = mapManager;
			_iconCut = iconCut;
		}
		
		public virtual void Dispose() {
			_visual.Dispose();

			if( _renderer != null ) {
				_renderer.Dispose();
				_renderer = null;
			}
			if( _mimicRenderer != null ) {
				_mimicRenderer.Dispose();
				_mimicRenderer = null;
			}
			if( _mimicSprite != null ) {
				_mimicSprite.Dispose();
				_mimicSprite = null;
			}
		}

		/// <summary>
		/// Both easings advance every frame because &amp;= on bools does not short-circuit, and
		/// _move stays true only while both report progress. The normal renderer is positioned here
		/// because the RenderPos setter moves only the disguise.
		/// </summary>
		public virtual void Update( float dt ) {
			if( _move ) {
				_move &= _posXEase.Add( dt );
				_move &= _posYEase.Add( dt );
				RenderPos = new Alvanix.rLib.rVector2( _posXEase.Current, _posYEase.Current );
				_renderer.SetPosition( _renderPos );
			}
			if( AttachCamera != null ) {
				FollowCamera();
			}
			if( _alphaEase.IsExecuting ) {
				_alphaEase.Add( dt );
				Alpha = _alphaEase.Current;
			}
			// This runs every frame, so a WaitForSeconds poll only ends while Update keeps being
			// called.
			_waittime -= dt;

			_visual.Update( dt * AnimeSpeed );
		}

		/// <summary>
		/// The icon sprite disguise takes precedence over any renderer; otherwise CurrentRenderer
		/// picks the disguise renderer or the normal one.
		/// </summary>
		public void Render() {
			if( _mimicSprite != null ) {
				_mimicSprite.Render();
			} else {
				CurrentRenderer.Render();
			}
		}

		public abstract IEnumerator<bool> Turn();

		public virtual void StartTurn() {
			IsTurnEnd = false;
			// Adds to whatever FinishTurn carried over.
			_actionPoint += 100;
		}
		
		/// <summary>
		/// Reserves the current tile, re-registers the position and reduces points modulo
		/// ActionWait, so leftovers carry over. With ActionWait 150, turn one holds 100 and cannot
		/// act, then keeps 100. Turn two holds 200, acts once and keeps 50. ActionWait must be
		/// nonzero for the modulo.
		/// </summary>
		public virtual void FinishTurn() {
			IsTurnEnd = true;
			TurnNum += 1;
			Map.ReserveTile( Pos );
			CharaManager.RegistPos( this );
			_actionPoint %= Status.ActionWait;
		}

		/// <summary>
		/// Drops all saved points but still reserves the tile and registers the position, as
		/// FinishTurn does.
		/// </summary>
		public virtual void ResetTurn() {
			_actionPoint = 0;
			Map.ReserveTile( Pos );
			CharaManager.RegistPos( this );
		}

		public TilePos DirectionPos( Direction dir ) {
			return _pos + AROUND_STEP[(int)dir];
		}
		/// <summary>
		/// Arrow values are offsets added to Dir and wrapped modulo 8, so they turn relative to
		/// where the character faces.
		/// </summary>
		public Direction ArrowDir( Arrow arrow ) {
			return (Direction)(((int)Dir + (int)arrow) % 8);
		}
		public TilePos ArrowPos( Arrow arrow ) {
			return _pos + AROUND_STEP[((int)Dir + (int)arrow) % 8];
		}
		public TilePos ArrowStep( Arrow arrow ) {
			return AROUND_STEP[((int)Dir + (int)arrow) % 8];
		}
		public TilePos DirectionStep( Direction dir ) {
			return AROUND_STEP[(int)dir];
		}

		public virtual bool CanEnter( TilePos pos ) {
			return Map.IsWalkArea( pos ) && Map.IsAvailable( pos );
		}
		
		public bool CanMove( Arrow arrow ) {
			return CanMove( (Direction)(((int)Dir + (int)arrow) % 8) );
		}
		
		/// <summary>
		/// Beyond the tile checks, a valid character on the target tile must itself be able to move
		/// the opposite way, because Move swaps the two. A paused occupant blocks every mover
		/// except one whose Type is Player.
		/// </summary>
		public virtual bool CanMove( Direction dir ) {
			if( !CanMoveDir( dir ) ) { return false; }
			
			TilePos p = DirectionPos( dir );
			CharacterBase c = CharaManager.GetObjectAtPos( p );
			if( (c != null) && c.IsValid ){
				if( !c.CanMoveDir( OppositDirection( dir ) ) ) { return false; }
				if( c.Status.IsPause ) {
					if( !( Type == ObjectType.Player ) ){
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Checks in order that the character is not fixed, the tile is in the map, CanEnter
		/// accepts it and a diagonal does not cut a corner.
		/// </summary>
		private bool CanMoveDir( Direction dir ) {
			if( Status.IsFixed ) { return false; }
			TilePos p = DirectionPos( dir );
			if( !Map.IsInMap( p ) ) { return false; }
			if( !CanEnter( p ) ) { return false; }
			return CanProgress( dir );
		}
		public bool CanProgress( Direction dir ) {
			// 壁抜け
			// ナナメに移動する際に通った座標一つが壁以上の障害物なら
			// 通下することはできない
			switch( dir ) {
			case Direction.Up:
			case Direction.Right:
			case Direction.Down:
			case Direction.Left:
				return true;
			case Direction.UpRight:
			case Direction.DownRight:
			case Direction.DownLeft:
			case Direction.UpLeft:
				{
					// For a diagonal, the two orthogonal neighbours lie one rotation to either
					// side: moving by index 1 (1,-1) checks index 2 (1,0) and index 0 (0,-1). Both
					// must be fly area unless MoveType is Through.
					TilePos p = DirectionPos( ClockwiseRotation( dir ) );
					TilePos p2 = DirectionPos( AntiClockwiseRotation( dir ) );
					if( Map.IsFlyArea( p ) && Map.IsFlyArea( p2 ) ) { return true; }
					return MoveType == MoveType.Through;
				}
			default:
				return false;
			}
		}
		
		/// <summary>
		/// Places the character instantly and cancels any easing in progress.
		/// </summary>
		public virtual void SetPosition( TilePos pos, Alvanix.rLib.rVector2 renderpos ) {
			Pos = pos;
			RenderPos = renderpos;
			_move = false;
			_renderer.SetPosition( renderpos );
		}
		public virtual void SetPosition( TilePos pos ) {
			SetPosition( pos, Map.GetRenderPos( pos ) );
		}
		
		/// <summary>
		/// Makes one eased move straight to pos, with Speed scaled by the step count and then
		/// restored; if GetStepNum gives 3, speed 0.1 hands 0.3 to the easing. No passability check
		/// is made here.
		/// </summary>
		public void Move( TilePos pos, float speed ) {
			float s = Speed;
			TilePos d = pos - Pos;
			Speed = speed * d.GetStepNum();
			Move( d );
			Speed = s;
		}
		
		public virtual void SetDirection( Direction dir ) {
			// Negative values, such as the -1 that DIR_MAP gives for a zero step, leave the facing
			// and animation unchanged.
			if( 0 <= (int)dir ) {
				Dir = dir;
				_renderer.Anime( _renderer.Animation, dir );
			}
		}
		public virtual void TurnAround( Direction dir ) {
			// Unlike SetDirection, this does not touch the renderer.
			Dir = dir;
		}

		public bool Move( int x, int y ) {
			return Move( new TilePos { x=(short)x, y=(short)y } );
		}
		/// <summary>
		/// When a valid character stands on the destination and the step count is at most one, the
		/// two swap. The occupant must be able to move back toward this tile; it is then unpaused,
		/// moved by the reversed step and has its turn finished. No passability check follows, so
		/// callers test CanMove first, as MoveDirIfCan does.
		/// </summary>
		public virtual bool Move( TilePos step ) {
			CharacterBase c = CharaManager.GetObjectAtPos( Pos + step );
			if( ( c != null ) && c.IsValid && ( step.GetStepNum() <= 1 ) ){
				Direction dir = NormalizeStepToDirection( -step );
				if( !c.CanMove( dir ) ){ return false; }
				
				c.Status.IsPause = false;
				c.MoveStep( -step );
				c.FinishTurn();
			}
			return MoveStep( step );
		}
		
		public bool Move( Arrow arrow ) {
			return Move( ArrowStep( arrow ) );
		}
		public bool Move( Direction dir ) {
			return Move( AROUND_STEP[(int)dir] );
		}
		
		/// <summary>
		/// Pos changes at once while the picture eases from the current RenderPos to the new tile's
		/// render position with Speed, and Update finishes the glide. A zero step leaves Dir
		/// unchanged; any other step sets Dir from its normalized form and plays the move
		/// animation. The method always returns true.
		/// </summary>
		private bool MoveStep( TilePos step ) {
			Alvanix.rLib.rVector2 prevpos = RenderPos;
			_pos += step;
			Alvanix.rLib.rVector2 targetpos = Map.GetRenderPos( _pos );
			float moveStep = Speed;
			
			_move = true;
			_posXEase.Set( moveStep, prevpos.X, targetpos.X );
			_posYEase.Set( moveStep, prevpos.Y, targetpos.Y );

			if( ( step != TilePos.Zero ) ) {
				Dir = NormalizeStepToDirection( TilePos.Normalize( step ) );
				if( CurrentRenderer != null ) {
					CurrentRenderer.Move( Dir );
				}
			}
			return true;
		}
		
		public bool MoveDirIfCan( Direction dir ) {
			bool ret = false;
			if( CanMove( dir ) ) {
				ret = Move( dir );
			}
			return ret;
		}
		
		/// <summary>
		/// On success opos holds a step offset, not a tile. It tries the direct normalized step,
		/// then a single axis for a diagonal, then six arrows relative to that direct direction.
		/// When the character already stands on target, it returns false with opos equal to target.
		/// </summary>
		public bool GetPosTowardTarget( TilePos target, bool must, out TilePos opos ) {
			opos = target;
			if( target == _pos ) {
				return false;
			}
			
			TilePos s = target - _pos;
			TilePos n = TilePos.Normalize( s );
			TilePos step = n;
			Direction dir = NormalizeStepToDirection( step );
			TilePos p = _pos + step;
			if( Map.IsInMap( p ) && CanMove( dir ) ) {
				opos = step;
				return true;
			}
			// Bit 0 of r breaks a tie between equal components; bit 1, after the shift, picks
			// left-first or right-first order.
			int r = GameMain.I.Random.Next( 0, 127 );
			
			if( (step.x != 0) && (step.y != 0) ) {
				// Keeps the axis with the larger distance: s=(2,5) drops x to give (0,1), and
				// s=(5,2) drops y to give (1,0).
				if( ( Math.Abs( s.x ) < Math.Abs( s.y ) ) || ( ( s.x == s.y ) && ( ( r & 1 ) == 0 ) ) ) {
					step.x = 0;
				} else if( s.y < s.x ) {
					step.y = 0;
				}
			
				p = _pos + step;
				if( Map.IsInMap( p ) && CanMove( NormalizeStepToDirection( step ) ) ) {
					opos = step;
					return true;
				}
			}
			
			r >>= 1;
			Arrow[] arrows;
			if( ( r & 1) == 0 ) {
				arrows = new Arrow[]{ Arrow.ForwardLeft, Arrow.ForwardRight, Arrow.Left, Arrow.Right, Arrow.BackwardLeft, Arrow.BackwardRight };
			} else {
				arrows = new Arrow[]{ Arrow.ForwardRight, Arrow.ForwardLeft, Arrow.Right, Arrow.Left, Arrow.BackwardRight, Arrow.BackwardLeft };
			}
			foreach( var a in arrows ) {
				Direction d = ArrowToDirection( dir, a );
				p = DirectionPos( d );
				// A fallback tile is accepted only if it does not raise the step count to the
				// target.
				if( ( ( target - p ).GetStepNum() <= s.GetStepNum() ) && Map.IsInMap( p ) && CanMove( d ) ) {
					opos = p - _pos;
					return true;
				}
			}
			// Gives a zero step and false when every candidate is blocked.
			opos = TilePos.Zero;
			return false;
		}

		/// <summary>
		/// 8方向を vec で受け取り、方向にして返す
		/// </summary>
		public static Direction NormalizeStepToDirection( TilePos p ) {
			// Each component must be in -1..1 or the array index throws; a zero step yields
			// (Direction)(-1).
			return DIR_MAP[p.x + 1, p.y + 1];
		}

		public static TilePos ArrowPos( TilePos p, Direction dir, Arrow arrow ) {
			return p + AROUND_STEP[((int)dir + (int)arrow) % 8];
		}
		/// <summary>
		/// Random.Next includes its upper bound, so any of the eight can come.
		/// </summary>
		public static Direction RandomDirection {
			get { return (Direction)GameMain.I.Random.Next( 0, Enum.GetValues( typeof( Direction ) ).Length-1 ); }
		}
		public static Direction ClockwiseRotation( Direction dir ) {
		    return (Direction)( ( (int)dir + 1 ) % 8 );
		}
		public static Direction AntiClockwiseRotation( Direction dir ) {
		    // Adding 7 modulo 8 steps back one without going negative: index 0 becomes 7.
		    return (Direction)( ( (int)dir + 7 ) % 8 );
		}
		public static Arrow ClockwiseRotation( Arrow arrow ) {
		    return (Arrow)( ( (int)arrow + 1 ) % 8 );
		}
		public static Arrow AntiClockwiseRotation( Arrow arrow ) {
		    return (Arrow)( ( (int)arrow + 7 ) % 8 );
		}
		public static Direction ArrowToDirection( Direction dir, Arrow arrow ) {
			return (Direction)( ( (int)dir + (int)arrow ) % 8 );
		}
		public static Direction OppositDirection( Direction dir ) {
			// Adding 4 modulo 8 gives the reverse heading, for example index 1 becomes 5.
			return (Direction)( ( (int)dir + 4 ) % 8 );
		}
		
		
		
		public bool FriendTeam( CharacterBase c ) {
			// Teams are bit flags, and any shared bit counts as friendly.
			return 0 != (Team & c.Team);
		}
		
		/// <summary>
		/// Sword functions take precedence over arrow functions. Sword and ring entries run through
		/// info.Execute, arrow entries through the FunctionForAttack itself, all skipping None. The
		/// target's Defend result is returned, or true with no target. When info.CheckHit is set,
		/// the weapon's functions run again as a FunctionForCharacter, and this pass does not skip
		/// None entries.
		/// </summary>
		public virtual bool Attack( AttackInformation info, ItemSword sword, ItemArrow arrow ) {
			if( !Status.CanAttack ) {
				return false;
			} // 自分が攻撃できない状態なら 攻撃失敗

			bool ret = true;
			
			// 剣の属性取得
			if( sword != null ) {
				var func = new FunctionForAttack( sword, this, info );
				foreach( Weapon.Function f in sword.ItemData.Func ) {
					if( f.Type == FunctionType.None ) { continue; }
					info.Execute( func, f );
				}
			} else if( arrow != null ) {
				var func = new FunctionForAttack( arrow, this, info );
				foreach( Weapon.Function f in arrow.ItemData.Func ) {
					if( f.Type == FunctionType.None ) { continue; }
					func.Execute( f );
				}
			}
			
			// リング
			if( Status.Ring != null ) {
				var func = new FunctionForAttack( Status.Ring, this, info );
				foreach( Ring.Function f in Status.Ring.ItemData.Func ) {
					if( f.Type == FunctionType.None ) { continue; }
					info.Execute( func, f );
				}
			}
			if( info.Target != null ) {
				ret = info.Target.Defend( info );
			}

			if( info.CheckHit ) {
				IFunction func;
				if( sword != null ) {
					func = new FunctionForCharacter( this, sword.Name, info.Target );
					foreach( Weapon.Function f in sword.ItemData.Func ) {
						info.Execute( func, f );
					}
				} else if( arrow != null ) {
					func = new FunctionForCharacter( this, arrow.Name, info.Target );
					foreach( Weapon.Function f in arrow.ItemData.Func ) {
						info.Execute( func, f );
					}
				}
			}
			return ret;
		}
		
		/// <summary>
		/// シールドの判定
		/// </summary>
		/// <param name="func">リウレットする場合の関数</param>
		public virtual bool Defend( AttackInformation info, IFunction func ) {
			// Shield functions run first, and ring functions only if info is still valid. Each
			// loop stops as soon as a function invalidates info. The result comes from executing
			// func against info.
			if( Status.Shield != null ) {
				var f = new FunctionForAttack( Status.Shield, this, info );
				foreach( var func2 in Status.Shield.ItemData.Func ) {
					if( func2.Type == FunctionType.None ) { continue; }
					f.Execute( func2 );
					if( !info.IsValid ) { break; }
				}
			}
			if( Status.Ring != null ) {
				if( info.IsValid ) {
					var f = new FunctionForAttack( Status.Ring, this, info );
					foreach( var func2 in Status.Ring.ItemData.Func ) {
						if( func2.Type == FunctionType.None ) { continue; }
						f.Execute( func2 );
						if( !info.IsValid ) { break; }
					}
				}
			}
			//失敗ならそれを返す
			return info.Execute( func );
		}
		
		public bool Defend( AttackInformation info ) {
			// Builds the function from the attacker, the name of the attack function's type and
			// the target.
			return Defend( info, new FunctionForCharacter( info.Attacker, info.Function.Type.ToString(), info.Target ) );
		}
		
		/// <summary>
		/// damage is added to Hp, so lowering Hp takes a negative value. At zero or below, death
		/// goes through the attacker's Kill so an overriding attacker can react; with no attacker
		/// it goes straight to Die.
		/// </summary>
		public virtual void Damage( int damage, CharacterBase attacker ) {
			Status.Hp += damage;
			if( Status.Hp <= 0 ) {
				// 攻撃した人居ればkill 居なければそのままDie
				if( attacker != null ) {
					attacker.Kill( this );
				} else {
					Die();
				}
			}
		}
		
		public virtual void Kill( CharacterBase victim ) {
			if( victim != null ) {
				victim.Die();
			}
		}
		
		public virtual void Die() {
			// Marks the character invalid, fades Alpha from 1 to 0 through the alpha easing that
			// Update advances, hides the normal renderer and removes the position from the
			// character manager.
			IsValid = false;
			_alphaEase.Set( 0.5f, 1, 0 );
			_alphaEase.Start();
			_renderer.IsVisible = false;
			CharaManager.RemovePos( this );
		}
		public virtual void Revive() {
			IsValid = true;
			Status.Hp = Status.MaxHp;
			Status.Satiety = Status.MaxSatiety;
			Status.Condition.ClearCondition();
			Alpha = 1;
			_renderer.IsVisible = true;
		}

		public void Mimic( IconSymbolCut spriteno ) {
			MimicOff();
			// The sprite comes from the icon sheet given to Init and is scaled twofold on each
			// axis; it gets a position only when RenderPos is next set.
			_mimicSprite = _iconCut.GetSprite( (int)spriteno, rAnchor.At.CENTER, false );
			_mimicSprite.Matrix.M11 = _mimicSprite.Matrix.M22 = _mimicSprite.Matrix.M33 = 2.0f;
			_mimicSprite.IsUpdate = true;
		}
		public void Mimic( ICharacterRenderer renderer ) {
			MimicOff();
			// The disguise renderer is owned from here on, and MimicOff and Dispose dispose it.
			_mimicRenderer = renderer;
			_mimicRenderer.SetPosition( _renderPos );
			_mimicRenderer.Wait( Dir );
		}
		public void MimicOff() {
			if( _mimicRenderer != null ) {
				_mimicRenderer.Dispose();
			}
			if( _mimicSprite != null ) {
				_mimicSprite.Dispose();
			}
			_mimicRenderer = null;
			_mimicSprite = null;
			// Returns the normal renderer to its waiting pose for Dir.
			_renderer.Wait( Dir );
		}

		public virtual void LoseItem( IItem item ) {
			Status.RemoveItem( item );
		}
		
		public virtual void IdentifyItemName( IItem item ) {
		}
		
		public virtual bool RecipeFunction( AttackInformation info, CharacterBase attacker ) {
			return false;
		}

		public virtual void PlaySound( SeID se ) {
			// Base IsSilentMode is always false, so sound and messages play unless a subclass
			// overrides it.
			if( !IsSilentMode ) {
				GameMain.I.SoundManager.LoadAndPlay( se, false );
			}
		}
		public virtual void PlaySound( JingleID jin ) {
			if( !IsSilentMode ) {
				GameMain.I.SoundManager.LoadAndPlay( jin, false );
			}
		}

		public virtual void Message( TextC textid, params object[] args ) {
			if( !IsSilentMode ) {
				// Shows the text without waiting, in scroll mode, in a window that closes itself
				// after 2.5.
				GameMain.I.MessageWindow.Open( false );
				GameMain.I.MessageWindow.AutoClose( 2.5f );
				GameMain.I.MessageWindow.AddMessageNowait( textid, MessageWindow.SetType.Scroll, args );
			}
		}

		public virtual void Message( TextD textid, params object[] args ) {
		}


		/// <summary>
		/// Polled each frame: the first call arms the timer, and later calls return true until
		/// Update counts it past zero. The next call returns false once and resets, so the call
		/// after that arms a new wait.
		/// </summary>
		public bool WaitForSeconds( float wait ) {
			if( !_wait ) {
				_waittime = wait;
				_wait = true;
			}

			if( _waittime > 0 ) {
				return true;
			}
			_wait = false;
			return false;
		}
		
		protected virtual IEnumerable<bool> FootProcess( bool dash ) {
			// Triggers the foot object's step effect, then yields true every frame until the
			// script manager is no longer busy.
			var obj = MapManager.GetFootObject( this );
			if( obj != null ) { obj.OnStep( this, dash ); }
			while( GameMain.I.ScriptManager.IsBusy ) { yield return true; }
		}
		
		/// <summary>
		/// Centres the view on RenderPos, then shifts it to stay within x from -SidePanelLength to
		/// 48 * Map.Width + SidePanelLength and y from 0 to 48 * Map.Height, keeping its size. With
		/// width 640, side panel 200 and X 100, rx1 = -220 clamps to -200 and rx2 becomes 440.
		/// </summary>
		protected virtual void FollowCamera() {
			float rx1 = RenderPos.X - AttachCamera.OrthoRect.width / 2;
			float rx2;
			if( rx1 < -GameMain.I.UIPannel.SidePanelLength ) {
				rx1 = -GameMain.I.UIPannel.SidePanelLength;
				rx2 = rx1 + AttachCamera.OrthoRect.width;
			} else {
				rx2 = RenderPos.X + AttachCamera.OrthoRect.width / 2;
				if( 48 * Map.Width + GameMain.I.UIPannel.SidePanelLength < rx2 ) {
					rx2 = 48 * Map.Width + GameMain.I.UIPannel.SidePanelLength;
					rx1 = rx2 - AttachCamera.OrthoRect.width;
				}
			}
			float ry1 = RenderPos.Y - AttachCamera.OrthoRect.height / 2;
			float ry2;
			if( ry1 < 0 ) {
				ry1 = 0;
				ry2 = ry1 + AttachCamera.OrthoRect.Height;
			} else {
				ry2 = RenderPos.Y + AttachCamera.OrthoRect.height / 2;
				if( 48 * Map.Height < ry2 ) {
					ry2 = 48 * Map.Height;
					ry1 = ry2 - AttachCamera.OrthoRect.Height;
				}
			}
			AttachCamera.SetOrthographic( rx1, rx2, ry2, ry1, AttachCamera.Near, AttachCamera.Far );
		}

		/// <summary>
		/// Calls to this method are left out of builds that do not define DEBUG.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		protected void Print( string format, params object[] args ) {
			if( DungeonManager.I != null ) {
				if( DungeonManager.I.IsLoadingBackup ) {
				}
				else if( DungeonManager.I.IsReplay ) {
				}
			}
		}
	}
}

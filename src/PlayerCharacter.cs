/*
 * Turns virtual-pad input into one player action per turn. PlayerCharacter.Turn is a coroutine
 * that asks PlayerController in a fixed priority order: continue a dash, open a menu, talk,
 * search, then move or turn. It yields true to hand back control while windows, scripts or step
 * processing run. PlayerController keeps lock flags and a dash trigger across frames, so a held
 * button does not fire twice until it is released. It calls _pad.Use() to mark input as spent, and
 * it sets IsTurnEnd once an action consumes the turn; Update clears that flag again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvanix;
using Alvanix.rLib;
using JaldaVel.Data;


namespace JaldaVel
{
	/// <summary>
	/// プレイヤーキャラクタークラス
	/// </summary>
	public class PlayerCharacter : CharacterBase
	{
		#region フィールド
		private TurnProcessor<bool> _turn = new TurnProcessor<bool>();

		//! 町管理クラス
		private TownManager _townManager;

		//! キャラクターID
		private CharacterID _characterID;
		#endregion

		#region プロパティ
		//! プレイヤーデータ
		public PlayerData PlayerData { get; protected set; }

		//! キャラクター描画クラス
		public override ICharacterRenderer CharacterRenderer
		{ 
			get { return _renderer; }
		}
		
		//! 走っているか
		public bool IsDash
		{
			get
			{
				// Dash state lives only in the controller. Dash() and Move() set or clear it, and
				// this property just forwards to them.
				return Controller.IsDash;
			}
			set
			{
				Controller.IsDash = value;
			}
		}

		//! 入力処理用
		private PlayerController Controller { get; set; }
		#endregion

		#region メソッド
		//! コンストラクタ
		public PlayerCharacter(PlayerData data, TownManager town)
			: base(0)
        {
			_townManager = town;

			Type = ObjectType.Player;
			PlayerData = data;
			Status = new PlayerStatus(data);
			// The controller is built before the renderer and keeps a reference back to this
			// character, which it reads for position, map and status.
			Controller = new PlayerController(this, GameMain.I.VirtualPad);
			Controller.IsSearchTrigger = true;	// 連続調べ着を無効にする

			// 表示順
			Priority = 0;

			// 勢力
			Team = Team.Player;

			// 名前
			Name = GameMain.I.GameData.Player.Name;

			// 大きさ
			Size = new rVector2(48f, 48f);

			// 移動速度
			Speed = 0.2f;

			// キャラクターIDを設定
			_characterID = CharacterID.Player;

			// マップチップ描画クラスのセット
			_renderer = new FieldCharacterRenderer(this, GameMain.I.Database.CharacterDB.GetData((int)_characterID), true);
			// Shows the wait pose for the current facing right away, so the character is drawn
			// before its first turn.
			_renderer.Wait(Dir);
        }

		//! 廃棄処理
		public override void Dispose()
		{
			base.Dispose();
		}

		//! 更新処理
		public override void Update(float dlt)
		{
			// Clears the controller's per-frame IsTurnEnd flag before base.Update runs.
			Controller.Update();

			base.Update(dlt);
		}

		//! ターン処理
		public override IEnumerator<bool> Turn()
		{
			// 動いていなければ入力待ち
			if (Controller.Dash())
			{
				// 走る
				Move(Dir);
				// 実行権を返す
				yield return true;
			}
			else
			{
				// メニュー
				MenuWindow.Type type = MenuWindow.Type.None;
				// The menu is checked only when no dash is continuing. Talk, search and move are
				// checked only when no menu was requested, so one input produces at most one
				// action per turn.
				if (Controller.Menu(ref type))
				{
					// ウインドウを開く
					MenuWindow window = GameMain.I.MenuWindow;
					// The message window is closed as the menu opens. The first yield gives the
					// menu a frame before IsOpen is polled.
					window.Open(this, type, false);
					GameMain.I.MessageWindow.Close();
					
					// ウインドウを閉じるまで待つ
					yield return true;
					while (window.IsOpen)
					{
						// 実行権返す
						yield return true;
					}

					// 処理
					MenuWindow.ActionData data = window.Result;
					// None, NoItem and Cancel need no follow-up, so they just break.
					switch (data.action)
					{
						case MenuWindow.Action.None:
							break;
						case MenuWindow.Action.NoItem:
							break;
						case MenuWindow.Action.Cancel:
							break;
						case MenuWindow.Action.Use:
						case MenuWindow.Action.Throw:
						{
							IItem item = null;
							// A negative param1 means no item was chosen; IItem.Use has no
							// throw form, so a throw does nothing here.
							if(0 <= data.param1)
								item = PlayerData.Items[data.param1];
							
							// A valid slot holding null also shows the no-item message.
							if(item == null)
								Message(Data.TextC.Item_HaveNone);
							else if(data.action == MenuWindow.Action.Use)
								item.Use(this);
							
							break;
						}
						case MenuWindow.Action.Put:
						{
							// A negative param1 means nothing was chosen, so Put does nothing.
							// Otherwise the item in the chosen slot is passed to LoseItem.
							if (0 <= data.param1)
							{
								IItem item = PlayerData.Items[data.param1];
								LoseItem(item);
							}

							break;
						}

						case MenuWindow.Action.Save:
						{
							// Save acts only when a town manager was passed to the constructor. It
							// yields once after calling Break.
							if (_townManager != null)
							{
								_townManager.Break();

								yield return true;
							}
							break;
						}
					}
				}
				else
				{
					// 話す
					CharacterBase targetc = null;
					if (Controller.Talk(ref targetc))
					{
						NPCharacter target = targetc as NPCharacter;
						// Only NPCs with a positive TalkScript start a conversation. Other talk
						// targets fall through without yielding.
						if (target != null && target.TalkScript > 0)
						{
							// 吹き出し表示
							// As in the dungeon: the partner is the Target (a shop's owner),
							// the player the Attacker.
							GameMain.I.ScriptManager.Target = targetc;
							GameMain.I.ScriptManager.Attacker = this;
							GameMain.I.ScriptManager.LoadAndStart(target.TalkScript);
							// Subtracting the NPC's position from the player's gives the step from
							// the NPC toward the player. Once normalized and turned into a
							// direction, it makes the NPC face the player.
							TilePos diff = TilePos.Normalize(_pos - targetc.Pos);
							targetc.SetDirection(NormalizeStepToDirection(diff));

							// Hands control back every frame until the talk script has finished.
							while (GameMain.I.ScriptManager.IsBusy)
								yield return true;
						}
					}
					else
					{
						// 調べる
						if (Controller.Search())
						{
							// 目の前にオブジェクトがあれば調べる
							MapObjectBase obj = MapObjectManager.GetObjectAtPos(DirectionPos(Dir));
							// Only the tile directly in front of the current facing is searched.
							if (obj != null)
								obj.OnSearch(this);
						}
						else
						{
							// 移動する
							Direction dir;
							if (Controller.Move(out dir))
							{
								// Controller.Move returns true only after setting a real
								// direction, so this check is just a guard against -1.
								if (0 <= (int)dir)
								{
									Move(dir);

									// Forwards every value from the foot-step coroutine, so its
									// processing finishes before this turn ends.
									IEnumerator<bool> lp = FootProcess(Controller.IsDash).GetEnumerator();
									while (lp.MoveNext())
									{
										yield return lp.Current;
									}
								}
							}
							else
							{
								// 向きを変更する
								if (0 <= (int)dir)
									TurnAround(dir);

								// Refreshes the wait pose after any turn-in-place, or when there
								// was no input at all.
								_renderer.Wait(Dir);

								// 実行権を返す
								yield return true;
							}
						}
					}
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// プレイヤー入力処理クラス
	/// </summary>
	public class PlayerController
	{
		#region フィールド
		//! キャラクター情報
		protected CharacterBase _chara;
		
		//! 仮想パッド
		protected VirtualPad _pad;

		//! 移動ロック
		protected bool _moveLock;

		//! メニューロック
		protected bool _menuLock;

		//! 調べるロック
		protected bool _searchLock;

		//! ダッシュトリガー
		protected bool _dashTrigger;

		/// <summary>
		/// A random direction picked in TurnUpdate while the character is out of control. Move,
		/// Talk and Search use it in place of player input.
		/// </summary>
		protected Direction _outOfControllDir;

		protected TurnProcessor<bool> _turn = new TurnProcessor<bool>();
		#endregion

		#region プロパティ
		//! ターンが終了したか
		public bool IsTurnEnd { get; protected set; }

		//! ダッシュするか
		public bool IsDash { get; set; }

		//! 調べるのを常にトリガーにするか
		public bool IsSearchTrigger { get; set; }

		//!	ロック機能を有効にするか
		public bool IsEnableLock { get; set; }

		//! ファインガー・スライド等、キャラ（画面）位置を固定しながら操作するかどうか
		// キャラ位置を固定して操作とショートカット的な
		public bool IsFixPos
		{ 
			// True while Fix is held or the movement lock is active.
			get
			{
				return GameMain.I.VirtualPad.Scan.Check(VButton.Fix)
					|| _moveLock;
			}
		}
		
		//! 入力クラス
		public VirtualPad Pad
		{
			get { return _pad; }
		}
		#endregion

		#region メソッド
		//! コンストラクタ
		public PlayerController(CharacterBase c, VirtualPad pad)
		{
			_chara = c;
			_pad = pad;
		}

		//! 更新処理
		public virtual void Update()
		{
			// Move, Talk and Search set this flag when their input consumes the turn.
			IsTurnEnd = false;
		}

		//! 入力処理
		public virtual void TurnUpdate()
		{
			if(_chara.Status.IsOutOfControll)
			{
				// A new random direction is drawn on every call while out of control.
				_outOfControllDir = CharacterBase.RandomDirection;
			}
		}
		#endregion

		#region Public処理
		//! 高速移動
		public bool Dash()
		{
			// This only continues a dash that Move started. It returns true while the dash can go
			// on and clears IsDash otherwise.
			if (IsDash)
			{
				// 状態異常の時はできない
				if (0 < _chara.Status.Conditions.Count())
				{
					// Any active condition ends the dash at once.
					IsDash = false;
					return false;
				}

				// The tile behind is skipped because that is where the character came from.
				Direction backDir = _chara.ArrowDir(Arrow.Backward);

				bool isDash = true;

				// 乗ってはいけない
				if (_chara.FootObject != null)
					isDash = false;

				// 後ろ以外に侵攻方向があるかどうか
				// 罠探知した状態でやろうとすると、罠もそう判定する
				if (isDash)
				{
					TilePos pos;

					// Any visible character of another team, or any map object, next to the
					// character (except behind) stops the dash. Traps that have not been found do
					// not count, so they never reveal themselves this way.
					foreach (Direction dir in Enum.GetValues(typeof(Direction)))
					{
						if (dir != backDir)
						{
							pos = _chara.DirectionPos(dir);
							CharacterBase targetc = CharaManager.GetObjectAtPos(pos);
							if (targetc != null && targetc.Team != _chara.Team)
							{
								if (targetc.Status.IsVisible == true)
								{
									isDash = false;
									break;
								}
							}

							MapObjectBase target = MapObjectManager.GetObjectAtPos(pos);
							if (target != null)
							{
								// 罠探知状態で判定していない 
								if (target.Type != ObjectType.Trap || (target as TrapObject).IsFound)
								{
									isDash = false;
									break;
								}
							}
						}
					}
				}

				// Stops at room boundaries: when the tile ahead differs in room-ness, when a road
				// lies to the left or right, or when the character is inside a room but the tile
				// behind is outside it.
				if (isDash)
				{
					// 部屋内外で判定
					bool isRoom = Map.IsInRoom(_chara.Pos);
					if (Map.IsInRoom(_chara.ArrowPos(Arrow.Forward)) != isRoom)
						isDash = false;

					// 通路
					if (Map.IsRoad(_chara.ArrowPos(Arrow.Left)) 
						|| Map.IsRoad(_chara.ArrowPos(Arrow.Right)))
						isDash = false;

					if (isRoom && Map.IsInRoom(_chara.ArrowPos(Arrow.Backward)) == false)
						isDash = false;
				}

				// 移動できるか継続できるか
				if (isDash
					&& _chara.CanMove(_chara.Dir))
					return true;
				else
					IsDash = false;
			}

			return false;
		}

		//! メニュー
		public bool Menu(ref MenuWindow.Type oType)
		{
			// ダッシュトリガー設定
			if (_pad.Trig.Check(VButton.Dash))
				_dashTrigger = true;
	
			// メニューオープン
			if (_pad.Trig.Check(VButton.Menu))
			{
				// Marks the pad input as used. Move checks Scan.Used before releasing its lock.
				_pad.Use();
				
				if (IsEnableLock)
					_moveLock = true;
				
				if (IsEnableLock)
					_menuLock = true;
				
				oType = MenuWindow.Type.Top;
				_dashTrigger = false;
				
				return true;
			}
			else if (_menuLock == false && _dashTrigger
				&& _pad.Free.Check(VButton.Dash) && _pad.GetHoldTime(VButton.Dash) < 0.2f)
			{
				// A short dash tap opens the item or foot menu. For example, a press released
				// after 0.15 s opens the menu, while one held for 0.3 s opens nothing and clears
				// the trigger in the branch below.
				_pad.Use();
				
				if (IsEnableLock)
					_moveLock = true;
				
				if (IsEnableLock)
					_menuLock = true;
				
				// If an object lies underfoot, the foot menu opens instead of the item menu.
				if (_chara.FootObject == null)
					oType = MenuWindow.Type.Item;
				else
					oType = MenuWindow.Type.Foot;
				
				_dashTrigger = false;
				
				return true;
			}
			else if (_pad.Free.Check(VButton.Dash))
				_dashTrigger = false;
			
			// 解除
			if (_pad.Scan.Btn == 0)
				_menuLock = false;
						
			// The menu lock is released only once every button is up.
			return false;
		}

		//! 移動
		public bool Move(out Direction oDir)
		{
			// (Direction)(-1) means no direction. Callers test 0 <= (int)dir before using it.
			oDir = (Direction)(-1);

			// The movement lock is released once no cross key is held and the input is not already
			// marked as used.
			VButtonData scanBtn = _pad.Scan;

			// 上キーから指や手を離したら十字キーロック解除
			if (scanBtn.Or(VButton.Up, VButton.Down, VButton.Left, VButton.Right) == false
				&& scanBtn.Used == false)
				_moveLock = false;
			
			// 移動入力方向
			Direction moveDir = InputToDirection(scanBtn, true);
			if (0 <= (int)moveDir)
			{
				// 向きを変える（正面にいる場合）
				if (scanBtn.Check(VButton.Fix))
				{
					// With Fix held, the input only turns the character. The method returns false
					// with oDir set.
					oDir = moveDir;
				}
				else
				{
					if(_chara.Status.IsOutOfControll)
					{
						// Out of control, the random direction replaces the input but still goes
						// through the checks below.
						moveDir = _outOfControllDir;
					}
						
					// トリガーで入力方向を取得
					VButtonData trigBtn = _pad.Trig;

					// ダッシュ状態を取得
					// 行動不能状態は常に向き変えにしとく
					if (_chara.Status.IsOutOfControll == false 
						&& scanBtn.Check(VButton.Dash))
					{
						// 連続ダッシュ
						if (InputToDirection(trigBtn, true) == moveDir || _moveLock == false || trigBtn.Check(VButton.Dash))
						{
							// 進行方向に移動出来ないとターンが消化されないので注意
							if (_chara.CanMove(moveDir) == false) return false;
							
							// If the target tile is blocked, the method returned false above with
							// oDir still -1, so neither a move nor a turn happens. Setting IsDash
							// makes the next turn go through Dash() in PlayerCharacter.Turn.
							oDir = moveDir;

							// ダッシュ状態に切り替え
							IsDash = true;

							if (IsEnableLock)
								_moveLock = true;

							// 処理を返す
							IsTurnEnd = true;
							_pad.Use();

							return true;
						}
					}

					// A plain step is taken only while unlocked. Locked input falls through to a
					// turn in place.
					if (_moveLock == false)
					{
						// 移動できる？
						if (_chara.CanMove(moveDir))
						{
							oDir = moveDir;

							// 処理を返す
							IsTurnEnd = true;
							_pad.Use();

							return true;
						}
					}

					// 向き転換のみ
					oDir = moveDir;
				}
			}
			else if (_pad.Free.Check(VButton.Fix) && _pad.GetHoldTime(VButton.Fix) < 0.2f || _pad.Trig.Check(VButton.AutoTurn))
			{
				// 周囲にキャラがいたら向きを変える
				// 視力不良時はできない
				if (_chara.Status.IsBlind == false)
				{
					// A quick Fix tap (under 0.2 s) or AutoTurn faces the first visible neighbour,
					// found in Arrow enum order with the backward tile skipped. It is disabled
					// while blind.
					foreach (Arrow arrow in Enum.GetValues(typeof(Arrow)))
					{
						if(arrow != Arrow.Backward)
						{
							CharacterBase target = CharaManager.GetObjectAtPos(_chara.ArrowPos(arrow));
							if ((target != null) && target.Status.IsVisible == true)
							{
								oDir = CharacterBase.NormalizeStepToDirection(TilePos.Normalize(target.Pos - _chara.Pos));
								break;
							}
						}
					}
				}
			}

			// Returns false even when oDir was set, so the caller treats it as a turn rather than
			// a move.
			return false;
		}

		//! 話すチェック
		public bool Talk(ref CharacterBase oTarget)
		{
			// Out of control, the character faces the random direction instead of its own.
			Direction dir = _chara.Dir;
			if(_chara.Status.IsOutOfControll)
			{
				dir = _outOfControllDir;
			}
			
			// CanTalk is true only on a fresh Attack press. Turn checks Talk before Search, so
			// Attack next to a talkable character talks instead of searching.
			if (CanTalk(dir))
			{
				// 向きを変える				
				_chara.TurnAround(dir);

				// 対象のキャラクタ取得
				oTarget = _chara.FrontCharacter;
				
				// 対象がいて対象が自分のチームまたは中立であれば
				if (oTarget != null && (_chara.Team == oTarget.Team || oTarget.Team == Team.Neutral))
				{
					if(oTarget != null)
					{
						// Talking is allowed only with the character's own team or a neutral
						// target.
						IsTurnEnd = true;
						_pad.Use();
						return true;
					}
				}
			}

			return false;
		}

		//! 調べるチェック
		public bool Search()
		{
			// スキャンの調べる・撃つはフリックで方向指示する場合は
			// 連続反応してほしくない関係あり
			if (IsSearchTrigger == false && _searchLock && _pad.Scan.Or(VButton.Search, VButton.Attack)
				|| _pad.Trig.Or(VButton.Search, VButton.Attack))
			{
				// A fresh Search or Attack press always counts. A held button repeats only when
				// searches are not limited to fresh presses and the lock from an earlier search is
				// still set. PlayerCharacter limits searches to fresh presses.
				IsTurnEnd = true;
				_pad.Use();

				if (IsEnableLock)
					_searchLock = true;

				//キャラクターの向きを変える
				if (_chara.Status.IsOutOfControll)
				{
					_chara.TurnAround(_outOfControllDir);
				}

				return true;
			}

			// Any frame without a search press releases the lock.
			_searchLock = false;

			return false;
		}
		#endregion

		#region Internal処理
		//! 会話可能かどうか
		protected bool CanTalk(Direction dir)
		{
			if (_pad.Trig.Check(VButton.Attack))
			{
				return true;
			}
			return false;
		}

		//! ボタンスキャン情報（左・右・上・下）から左・右・上・下に相当する方向を返す
		// 入力がない場合はNoneが返ってくる
		protected Direction InputToDirection( VButtonData btn, bool checkStepBtn )
		{
			// Up or Down paired with Left or Right gives a diagonal. FixCross stops a single key
			// from giving a cardinal direction, so only diagonals come through while it is held.
			Direction dir = (Direction)(-1);

			if (btn.Check(VButton.Up))
			{
				if (btn.Check(VButton.Right))
					dir = Direction.UpRight;
				else if (btn.Check(VButton.Left))
					dir = Direction.UpLeft;
				else if (!btn.Check(VButton.FixCross))		// 斜め向き固定釦が押されているとき十字方向にならない
					dir = Direction.Up;
			}
			else if (btn.Check(VButton.Down))
			{
				if (btn.Check(VButton.Left))
					dir = Direction.DownLeft;
				else if (btn.Check(VButton.Right))
					dir = Direction.DownRight;
				else if (!btn.Check(VButton.FixCross))		// 斜め向き固定釦が押されているとき十字方向にならない
					dir = Direction.Down;
			}
			else if (!btn.Check(VButton.FixCross))		// 斜め向き固定釦が押されているとき十字方向にならない
			{
				if (btn.Check(VButton.Left))
					dir = Direction.Left;
				else if (btn.Check(VButton.Right))
					dir = Direction.Right;
				else if (checkStepBtn && btn.Check(VButton.Step))
				{
					// Step walks straight ahead if there is no wall there. Otherwise it looks for
					// an opening next to the wall.
					if (!Map.IsWall(_chara.DirectionPos(_chara.Dir)))
						dir = _chara.Dir;
					else
					{
						// 壁があれば壁を越えない左右に向く
						bool wall0 = Map.IsWall(_chara.ArrowPos(Arrow.ForwardLeft));
						bool wall1 = Map.IsWall(_chara.ArrowPos(Arrow.ForwardRight));
						if (wall0 || wall1)
						{
							// The forward-left diagonal is preferred when it is open and movable.
							// For example, with a wall ahead and forward-left, and forward-right
							// open, the result is ForwardRight. If neither forward diagonal is a
							// wall, no direction is given.
							if (!wall0 && _chara.CanMove(_chara.ArrowDir(Arrow.ForwardLeft))
								|| !wall1 && _chara.CanMove(_chara.ArrowDir(Arrow.ForwardRight)))
							{
								if (!wall0)
									dir = _chara.ArrowDir(Arrow.ForwardLeft);
								else
									dir = _chara.ArrowDir(Arrow.ForwardRight);
							}
							else
							{
								wall0 = Map.IsWall(_chara.ArrowPos(Arrow.Left));
								wall1 = Map.IsWall(_chara.ArrowPos(Arrow.Right));
								// When exactly one side is a wall, the character turns to the open
								// side. When both or neither are walls, no direction is given.
								if (wall0 != wall1)
								{
									if (!wall0)
										dir = _chara.ArrowDir(Arrow.Left);
									else
										dir = _chara.ArrowDir(Arrow.Right);
								}
							}
						}
					}
				}
			}
			return dir;
		}

		//! マップ情報を返す
		protected IMapData Map
		{
			get
			{
				// These three properties pass through to the character, so checks always use its
				// current map and managers.
				return _chara.Map;
			}
		}

		//! キャラクター情報を返す
		protected CharacterManager<CharacterBase> CharaManager
		{
			get
			{
				return _chara.CharaManager;
			}
		}

		//! マップオブジェクト情報を返す
		protected MapObjectManager MapObjectManager
		{
			get
			{
				return _chara.MapObjectManager;
			}
		}
		#endregion
	}
}

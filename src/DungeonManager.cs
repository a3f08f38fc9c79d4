/*
 * Runs a single dungeon run as a process-wide singleton. It loads the bound resource files and
 * databases and sets up the floor, player and pad input. It then drives a per-frame state machine
 * that handles floor changes, death and jewel revival, retiring, suspending and event jumps. The
 * expected order is CreateInstance, LoadResource, polling IsLoading until false, Initialize, then
 * CreateFloor or LoadBreakData, StartFloor, and Update each frame until it returns false after
 * requesting a scene jump. Player actions are recorded into the dungeon save data together with
 * the floor's random seed, so LoadBreakData can rebuild a suspended floor by reseeding and
 * replaying them.
 */
using System;
using System.Collections.Generic;
using Alvanix.rLib;
using JaldaVel.Data;
using JaldaVel.Sound;

namespace JaldaVel
{
	public class DungeonManager : IDisposable
	{
		/// <summary>
		/// Keys under which Initialize registers the four databases with the resource manager;
		/// FinalizeThis frees the skill and trap databases by the same keys.
		/// </summary>
		public const string BattleAnimeDBName = "BattleCharaAnimeDB";
		public const string ConditionDBName = "ConditionDB";
		public const string SkillDBName = "SkillDB";
		public const string TrapDBName = "TrapDB";

		private static DungeonManager sInstance;
		/// <summary>
		/// シングルトンインスタンスを取得
		/// </summary>
		public static DungeonManager I {
			get { return sInstance; }
		}

		/// <summary>
		/// シングルトンインスタンスを作成
		/// </summary>
		public static void CreateInstance()
		{
			// Overwrites sInstance as is; disposing a previous instance is left to
			// DestroyInstance.
			sInstance = new DungeonManager();
		}

		/// <summary>
		/// シングルトンインスタンスを破棄
		/// </summary>
		public static void DestroyInstance()
		{
			if(sInstance != null){
				sInstance.Dispose();
			}
			sInstance = null;
		}

		/// <summary>
		/// Protected so instances come from CreateInstance. GameMain.I must already exist, because
		/// the pad wraps its VirtualPad and the floor manager is given a back-reference to this
		/// manager.
		/// </summary>
		protected DungeonManager()
		{
			_floor = new FloorManager(this);
			Input = new DungeonPad(GameMain.I.VirtualPad);
		}

		~DungeonManager()
		{
			_floor = null;
		}

		/// <summary>
		/// Text and the "DungeonManager" resource group are released first, then the floor renderer
		/// is taken off the layer and the floor is disposed.
		/// </summary>
		public void Dispose()
		{
			UnloadResource();
			_layer.Remove( _floor.Renderer );
			_floor.Dispose();
		}

		/// <summary>
		/// Pending target floor, with -1 meaning none. ChangeFloor sets it, and the ChangeFloor
		/// state builds that floor and resets it to -1. With -1 still in that state, Update just
		/// waits for the fade-in and returns to Normal.
		/// </summary>
		private int _nextFloor = -1;
		/// <summary>
		/// The databases exist from construction but stay empty until LoadResource fills them;
		/// IsLoading polls their progress.
		/// </summary>
		private rDatabase<BattleCharaAnime> _battleCharaAnimeDB = new rDatabase<BattleCharaAnime>( BattleCharaAnime.CreateDB );
		private rDatabase<ConditionData> _conditionDB = new rDatabase<ConditionData>( ConditionData.CreateDB );
		private rDatabase<SkillData> _skillDB = new rDatabase<SkillData>( SkillData.CreateDB );
		private rDatabase<TrapData> _trapDB = new rDatabase<TrapData>( TrapData.CreateDB );

		/// <summary>
		/// The layer exposed through Renderer. Initialize registers the floor renderer into it, and
		/// Dispose removes it.
		/// </summary>
		private rRenderLayer _layer = new rRenderLayer("DungeonLayer");
		/// <summary>
		/// True when the run ends by BreakOut or by going past FloorMax. It is passed to the
		/// ranking and DeathReset in GotoTown, and stays false for death and give-up exits.
		/// </summary>
		private bool _alive;

		/// <summary>
		/// 挑戦するダンジョンID
		/// </summary>
		public DungeonID DungeonID { get; set; }
		/// <summary>
		/// 現在のフロア階層管理
		/// </summary>
		private FloorManager _floor;

		/// <summary>
		/// ダンジョンの操作仮想パッド
		/// </summary>
		public DungeonPad Input { get; protected set; }
		/// <summary>
		/// 操作するプレイヤーキャラ
		/// </summary>
		private DungeonPlayerCharacter _player;

		/// <summary>
		/// ゲームに参加するプレイヤーキャラ
		/// </summary>
		public DungeonPlayerCharacter Player {
			get { return _player; }
		}

		/// <summary>
		/// ダンジョンのデータ
		/// </summary>
		private Data.DungeonData _data;

		/// <summary>
		/// リソースが読み込み中かどうか
		/// </summary>
		public bool IsLoading {
			get {
				// True while any bind file, database or the text manager is still not ready. Call
				// it only after LoadResource, because before that the bind file fields and
				// ChapmanDB are null.
				return !_dungeonRes.isReady
					|| !_animeDataRes.isReady
					|| !_animeImgRes.isReady
					|| _battleCharaAnimeDB.IsLoading
					|| !_theDungeonRes.isReady
					|| _conditionDB.IsLoading
					|| _skillDB.IsLoading
					|| _trapDB.IsLoading
					|| ChapmanDB.IsLoading
					|| !GameMain.I.TextManager.IsReady;
			}
		}

		/// <summary>
		/// 進行中かどうか
		/// </summary>
		public bool IsPlayable {
			// Forwards to the floor manager. Update clears it while prompts, fades and replays
			// run, and sets it again when play resumes.
			get { return _floor.IsPlayable; }
			set { _floor.IsPlayable = value; }
		}

		/// <summary>
		/// Recomputed at the end of each Update: 20 while the player dashes, 5 while it waits,
		/// otherwise 1.
		/// </summary>
		public float Speed { get; protected set; }

		private ResourceID _eventScript;
		private BranchMenu _branch;
		private AddonMenuWindow _addonMenu;

		public bool IsReplay { get; protected set; }

		public bool IsLoadingBackup { get; protected set; }

		/// <summary>
		/// Counts nested requests: setting true increments, and setting false decrements without
		/// going below zero. For example, true, true, false leaves it at 1, so it is still silent.
		/// IsLoadingBackup forces silence whatever the count.
		/// </summary>
		private int _silentModeStack = 0;
		public bool IsSilentMode {
			get {
				return IsLoadingBackup || 0 < _silentModeStack;
			}
			set {
				if(value){
					_silentModeStack++;
				}
				else{
					if(0 < _silentModeStack){
						_silentModeStack--;
					}
				}
			}
		}

		public int CurrentFloor {
			// CreateFloor compares this against the stored deepest floor.
			get{ return _floor.FloorNumber; }
		}

		public ChapmanID ChapmanID {
			get{
				// A negative first entry means the dungeon has no chapman. Otherwise one is picked
				// from Chapman[0] to Chapman[1], both included, using the game's seeded random, so it
				// stays reproducible on replay.
				if((int)_data.Chapman[0] < 0){
					return ChapmanID.None;
				}
				return (ChapmanID)GameMain.I.Random.Next( (int)_data.Chapman[0], (int)_data.Chapman[1] );
			}
		}

		/// <summary>
		/// Unlike the other databases, this one is created anew in each LoadResource and disposed
		/// and nulled in UnloadResource.
		/// </summary>
		public rDatabase<ChapmanData> ChapmanDB { get; set; }

		/// <summary>
		/// 描画レイヤー
		/// </summary>
		public rIRenderer Renderer {
			get { return _layer; }
		}

		private rBindFile _dungeonRes;
		private rBindFile _animeDataRes;
		private rBindFile _animeImgRes;
		private rBindFile _theDungeonRes;

		/// <summary>
		/// Normal means the manager has no pending work, while the floor still updates each frame.
		/// Every other value is advanced by the switch in Update.
		/// </summary>
		private enum State
		{
			Normal,
			ChangeFloor,
			Death,
			ConfirmRevival,
			WaitRevival,
			ConfirmPurchase,
			PurchaceJewel,
			BreakOut,
			Giveup,
			Save,
			GotoTitle,
			GotoTown,
			GotoTown2,
			GotoEvent,
			WaitNormal,
		}

		private State _state;

		/// <summary>
		/// Passed to Exit, where it selects the Death, BreakOut, Giveup or Save state.
		/// </summary>
		public enum RetireReason
		{
			BreakOut,
			Death,
			GiveUp,
			Break,
		};

		/// <summary>
		/// リソースを読み込む
		/// </summary>
		public bool LoadResource( Data.DungeonData data )
		{
			// Every file is requested under the group "DungeonManager" so that UnloadResource can
			// release them with one FreeGroup. The three shared archives are decompressed before
			// reading, while the dungeon's own data file is read directly. The method returns true
			// in every case; readiness is observed through IsLoading.
			_data = data;
			_dungeonRes = rResourceManager.I.Get<rBindFile>( "Dungeon.res", "DungeonManager" );
			_dungeonRes.Decompress();
			_dungeonRes.ReadAll();
			_animeDataRes = rResourceManager.I.Get<rBindFile>( "AnimeData.res", "DungeonManager" );
			_animeDataRes.Decompress();
			_animeDataRes.ReadAll();
			_animeImgRes = rResourceManager.I.Get<rBindFile>( "AnimeImg.res", "DungeonManager" );
			_animeImgRes.Decompress();
			_animeImgRes.ReadAll();
			_theDungeonRes = rResourceManager.I.Get<rBindFile>( data.DataFile, "DungeonManager" );
			_theDungeonRes.ReadAll();

			_battleCharaAnimeDB.LoadData( rResourceManager.I.Get<rResourceFile>( "database/BattleCharaAnime.dat", "DungeonManager" ) );
			_conditionDB.LoadData( rResourceManager.I.Get<rResourceFile>( "database/Condition.dat", "DungeonManager" ) );
			_skillDB.LoadData( rResourceManager.I.Get<rResourceFile>( "database/EnemySkill.dat", "DungeonManager" ) );
			_trapDB.LoadData( rResourceManager.I.Get<rResourceFile>( "database/Trap.dat", "DungeonManager" ) );
			ChapmanDB = new rDatabase<ChapmanData>( ChapmanData.CreateDB );
			ChapmanDB.LoadData( rResourceManager.I.Get<rResourceFile>( "database/Chapman.dat", "DungeonManager" ) );
			GameMain.I.TextManager.Load( TextResourceID.Dungeon );

			return true;
		}

		/// <summary>
		/// リソースを破棄
		/// </summary>
		public bool UnloadResource()
		{
			// Frees the whole "DungeonManager" group along with the Chapman database; the null
			// check lets this run twice, since Dispose calls it too.
			GameMain.I.TextManager.Unload( TextResourceID.Dungeon );
			rResourceManager.I.FreeGroup( "DungeonManager" );
			if(ChapmanDB != null){
				ChapmanDB.Dispose();
				ChapmanDB = null;
			}
			return true;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize( bool isResume )
		{
			// Needs IsLoading to be false, because DungeonDBSet reads the dungeon's own bind file.
			// The game save written here records that a dungeon is in progress and where to
			// return.
			GameMain.I.GameData.Dungeon.DungeonID = DungeonID;
			DungeonDBSet db = new DungeonDBSet();
			db.Create( _theDungeonRes );

			GameMain.I.GameData.User.IsDungeonBreak = false;
			GameMain.I.GameData.User.IsDungeonPlaying = true;
			GameMain.I.GameData.User.Place = _data.Return;
			GameMain.I.SaveGameSaveData(0);

			// Registers the loaded databases by name so floor and character code can fetch them
			// from the resource manager.
			rResourceManager.I.Set( BattleAnimeDBName, _battleCharaAnimeDB, "DungeonManager" );
			rResourceManager.I.Set( ConditionDBName, _conditionDB, "Dungeon" );
			rResourceManager.I.Set( SkillDBName, _skillDB, "DungeonManager" );
			rResourceManager.I.Set( TrapDBName, _trapDB, "DungeonManager" );

			// The floor must be initialized before its renderer is registered and before the
			// player is created against it.
			_floor.Initialize( db );
			_layer.Regist( _floor.Renderer, LayerID.Dungeon, "Dungeon" );

			// The player is built from GameMain's player data. Floor changes and exits write it
			// back with GameData.Player.Copy.
			_player = new DungeonPlayerCharacter( new PlayerData(GameMain.I.GameData.Player), _floor );
			_player.AttachCamera = GameMain.I.DefaultCamera;
			Input.SetPlayer( _player );

			// Marks each unknown item type for this dungeon. On resume, the unknown-name
			// initialisation is skipped, leaving the player's existing name data in place.
			foreach(ItemType type in _data.UnknownTypes){
				_player.ItemNameManager.SetUnknownItemType( type );
			}
			if(!isResume){
				_player.InitUnknownNameData( true );
			}
			// Added to the floor last, after its camera, pad binding and item names are set.
			_floor.AddPlayer( _player );

			GameMain.I.UIPannel.IsVisible = true;
			GameMain.I.UIPannel.IsStatusVisible = true;
			GameMain.I.MenuWindow.IsVisible = true;
		}

		/// <summary>
		/// 後片付け
		/// </summary>
		public void FinalizeThis()
		{
			// Removes the player from the floor, hides the dungeon UI and frees two of the named
			// databases.
			_floor.CharaManager.Remove( _player );

			GameMain.I.UIPannel.IsVisible = false;
			GameMain.I.UIPannel.IsStatusVisible = false;
			GameMain.I.MenuWindow.IsVisible = false;
			rResourceManager.I.Free<rDatabase<SkillData>>( SkillDBName, "DungeonManager" );
			rResourceManager.I.Free<rDatabase<TrapData>>( TrapDBName, "DungeonManager" );
		}

		/// <summary>
		/// 中断時のデータをロード
		/// </summary>
		public bool LoadBreakData( bool replay )
		{
			// Exactly one of IsReplay and IsLoadingBackup becomes true; both block Record until
			// Update sees the pad's action list end.
			IsLoadingBackup = !replay;
			IsReplay = replay;
			bool ret = false;

			if(GameMain.I.GameData.Dungeon.IsFloorTransition){
				// A save made mid-transition has no floor actions to replay, so the floor manager
				// is asked to change floors using FloorNumber + 1 and FloorNumber.
				ret = _floor.ChangeFloor( GameMain.I.GameData.Dungeon.FloorNumber + 1, GameMain.I.GameData.Dungeon.FloorNumber );
			}
			else{
				// Reseeding with the saved seed makes _floor.Create regenerate the same layout the
				// recorded actions were made on.
				GameMain.I.Random.Reset( GameMain.I.GameData.Dungeon.RandomSeed );

				if(GameMain.I.GameData.Dungeon.IsVersionMatch){
					Input.SetActionList( GameMain.I.GameData.Dungeon.GetActionList() );
				}
				else{
					// Recorded actions from a mismatched version are not replayed. Jewels are
					// refunded instead: the pad's turnback amount plus the revive spend on this
					// floor, for example 3 + 10 = 13 added to the user. WaitNormal then closes the
					// notice.
					GameMain.I.MessageWindow.Open( true );
					GameMain.I.MessageWindow.AddMessage( GameMain.I.TextManager.GetText( TextC.System_OldVersionSave ), MessageWindow.SetType.PostPageWait );
					_state = State.WaitNormal;

					int jewel = Input.GetTurnbackJewel( GameMain.I.GameData.Dungeon.GetActionList() );
					jewel += GameMain.I.GameData.Dungeon.ReviveUsedJewel;
					GameMain.I.GameData.User.Jewel += jewel;
					GameMain.I.GameData.Dungeon.ReviveUsedJewel = 0;
					GameMain.I.GameData.Dungeon.ClearActionList();
				}

				// Play stays off until StartFloor, and scripts are skipped while actions replay;
				// Update clears the skip when the input ends.
				ret = _floor.Create( GameMain.I.GameData.Dungeon.FloorNumber );
				IsPlayable = false;
				GameMain.I.ScriptManager.IsSkip = true;
				_player.FloorReset();
			}

			return ret;
		}

		/// <summary>
		/// フロアデータを作成する
		/// </summary>
		/// <param name="floor"></param>
		public bool CreateFloor( int floor )
		{
			// A fresh seed is stored before _floor.Create consumes random numbers, and the action
			// list and revive spend are reset. Together these let LoadBreakData rebuild this floor
			// from the save.
			GameMain.I.GameData.Dungeon.FloorNumber = floor;
			GameMain.I.GameData.Dungeon.ReviveUsedJewel = 0;
			GameMain.I.Random.Reset();
			GameMain.I.GameData.Dungeon.RandomSeed = GameMain.I.Random.Seed;
			GameMain.I.GameData.Dungeon.ClearActionList();

			bool ret = _floor.Create( floor );
			_player.FloorReset();
			GameMain.I.GameData.Player.Copy( _player.PlayerData );
			// Updates this dungeon's deepest-floor record: a stored 4 and a CurrentFloor of 5
			// store 5.
			if(GameMain.I.GameData.User.DungeonPlayInfoList[(int)DungeonID].DeepestFloor < CurrentFloor){
				GameMain.I.GameData.User.DungeonPlayInfoList[(int)DungeonID].DeepestFloor = CurrentFloor;
			}

			// The dungeon save now points at this floor with transition and break cleared, so a
			// later resume replays actions on it.
			GameMain.I.GameData.User.IsDungeonBreak = false;
			GameMain.I.GameData.Dungeon.IsFloorTransition = false;
			GameMain.I.SaveDungeonSaveData(0);

			IsPlayable = false;

			return ret;
		}

		/// <summary>
		/// 指定した階層に移動
		/// </summary>
		/// <param name="floor">Floor.</param>
		public bool ChangeFloor( int floor )
		{
			// Only starts the fade and switches state; the floor is built in Update once scripts
			// and the fade are finished.
			_nextFloor = floor;
			GameMain.I.DefaultFade.FadeOut(1);
			_floor.IsPlayable = false;
			_state = State.ChangeFloor;
			return true;
		}

		/// <summary>
		/// 次の階層へ
		/// </summary>
		public bool NextFloor()
		{
			return _floor.NextFloor();
		}

		/// <summary>
		/// 開始
		/// </summary>
		public void StartFloor()
		{
			IsPlayable = true;
		}

		/// <summary>
		/// ダンジョン退場
		/// </summary>
		public bool Exit( RetireReason reason )
		{
			// Stops play and opens the message window, then sets the state that Update advances
			// for the given reason.
			IsPlayable = false;

			GameMain.I.MessageWindow.Open( true );
			GameMain.I.MessageWindow.AutoClose( -1 );
			switch(reason){
				case RetireReason.Death:
					if(!IsReplay && !IsLoadingBackup){
						// The death prompt is queued only for live play; replay waits on the
						// recorded action instead.
						GameMain.I.MessageWindow.AddMessage( "", MessageWindow.SetType.PostKeyWait );
					}
					_floor.ResetTurn();
					_state = State.Death;
					break;
				case RetireReason.BreakOut:
					GameMain.I.MessageWindow.Clear();
					_alive = true;
					_state = State.BreakOut;
					break;
				case RetireReason.GiveUp:
					GameMain.I.MessageWindow.Clear();
					_state = State.Giveup;
					break;
				case RetireReason.Break:
					GameMain.I.MessageWindow.Clear();
					GameMain.I.MessageWindow.AddMessageNowait( TextC.System_Break_001, MessageWindow.SetType.PostPageWait );
					_state = State.Save;
					break;
			}

			return true;
		}

		/// <summary>
		/// ダンジョンを中断してイベントにジャンプする
		/// </summary>
		public bool JumpEvent( ResourceID script )
		{
			_eventScript = script;
			GameMain.I.DefaultFade.FadeOut(1);
			_state = State.GotoEvent;
			return true;
		}

		/// <summary>
		/// アクションを記録する
		/// </summary>
		public void Record( DungeonData.ActionType action, int param = 0, int param2 = 0 )
		{
			// Recording is off during replay and backup loading, because those actions are already
			// in the list being fed to the pad.
			if(!IsReplay && !IsLoadingBackup){
				// 連続ソートは省略
				if(action == DungeonData.ActionType.Sort && GameMain.I.GameData.Dungeon.GetLastAction().type == DungeonData.ActionType.Sort){
					return;
				}
				GameMain.I.GameData.Dungeon.SetAction( new DungeonData.Action( action, param, param2 ) );
			}
		}

		/// <summary>
		/// アクションを記録する（アイテム系）
		/// </summary>
		public void Record( DungeonData.ActionType action, IItem item )
		{
			if(!IsReplay && !IsLoadingBackup){
				int index;
				switch(action){
					// Purchases store the item type and ID. A sale stores the item's index in the
					// player's inventory, so the index must be taken before the item is removed.
					// Other action types are not recorded here.
					case DungeonData.ActionType.BuyShop:
						GameMain.I.GameData.Dungeon.SetAction( new DungeonData.Action( action, (int)item.Type, item.ID ) );
						break;
					case DungeonData.ActionType.BuyChapman:
						GameMain.I.GameData.Dungeon.SetAction( new DungeonData.Action( action, (int)item.Type, item.ID ) );
						break;
					case DungeonData.ActionType.SellChapman:
						index = _player.PlayerData.Items.IndexOf( item );
						GameMain.I.GameData.Dungeon.SetAction( new DungeonData.Action( action, index ) );
						break;
				}
			}
		}

		public void Record( MenuWindow.ActionData action, Direction dir )
		{
			if(!IsReplay && !IsLoadingBackup){
				// A negative type means the menu action is not recorded. Use and Throw are
				// preceded by a Turn entry carrying the direction, so the replay faces the same
				// way first.
				DungeonData.ActionType type = Input.GetActionType( action.action );
				if(0 <= type){
					if(action.action == MenuWindow.Action.Use
					|| action.action == MenuWindow.Action.Throw){
						GameMain.I.GameData.Dungeon.SetAction( new DungeonData.Action( DungeonData.ActionType.Turn, (int)dir, -1 ) );
					}
					GameMain.I.GameData.Dungeon.SetAction( new DungeonData.Action( type, action.param1, action.param2 ) );
				}
			}
		}

		/// <summary>
		/// 毎フレーム呼ばれる
		/// </summary>
		public bool Update( float dlt )
		{
			switch(_state){
				case State.ChangeFloor:
					// シナリオ中は待つ
					if(!GameMain.I.ScriptManager.IsBusy){
						if(0 <= _nextFloor){
							if(!GameMain.I.DefaultFade.IsBusy){
								// Before building the next floor, the dungeon save is marked as a
								// break during transition, so a suspend here resumes through
								// LoadBreakData's transition path.
								GameMain.I.GameData.User.IsDungeonBreak = true;
								GameMain.I.GameData.Dungeon.IsFloorTransition = true;
								GameMain.I.GameData.Player.Copy( _player.PlayerData );
								GameMain.I.SaveDungeonSaveData(0);
								GC.Collect();
								// With FloorMax 10, a _nextFloor of 9 builds that floor, while 10
								// ends the run as a clear and goes to GotoTown with _alive true.
								if(_nextFloor < _data.FloorMax){
									CreateFloor( _nextFloor );
									_nextFloor = -1;
									GameMain.I.DefaultFade.FadeIn(1);
								}
								else{
									_state = State.GotoTown;
									_alive = true;
								}
							}
						}
						else{
							if(!GameMain.I.DefaultFade.IsBusy){
								_state = State.Normal;
								IsPlayable = true;
							}
						}
					}
					break;
				case State.Death:
					if(!GameMain.I.MessageWindow.IsBusy){
						// During replay, death waits for the next recorded action. Revive revives
						// and resumes, and any type other than -1 resumes play so the floor can
						// process it.
						if(IsLoadingBackup || IsReplay){
							if(Input.Action.type == DungeonData.ActionType.Revive){
								_player.Revive();
								_state = State.Normal;
								IsPlayable = true;
								GameMain.I.MessageWindow.Close();
							}
							else if(Input.Action.type != (DungeonData.ActionType)(-1)){
								IsPlayable = true;
							}
						}
						else{
							// In live play, the current jewel count is shown and a yes/no branch
							// for revival opens.
							GameMain.I.UIPannel.SetJewel();
							GameMain.I.UIPannel.Jewel = GameMain.I.GameData.User.Jewel;
							IsPlayable = false;
							_state = State.ConfirmRevival;
							GameMain.I.MessageWindow.Open( true );
							GameMain.I.MessageWindow.Clear();
							GameMain.I.MessageWindow.AddMessage( GameMain.I.TextManager.GetText(TextD.RevivalWithJuel), MessageWindow.SetType.AsIs );

							_branch = new BranchMenu( GameMain.I.TextManager.GetText(TextD.YesNo) );
							_branch.OpenNoCursor( true, false );
						}
					}
					break;
				case State.ConfirmRevival:
					if(_branch.IsSelected){
						// Choice 0 is yes. If the user can pay, the jewels are deducted, the
						// revival is recorded with its spend for a possible refund, and the game
						// is saved before WaitRevival. Otherwise the purchase prompt opens. A no
						// fades out with the lose jingle and goes to GotoTown with _alive still
						// false.
						int no = _branch.SelectNo;
						_branch.Dispose();
						_branch = null;

						if(no == 0){
							if(Data.DungeonData.RevivalNeedJewel <= GameMain.I.GameData.User.Jewel){
								GameMain.I.ScriptManager.Target = _player;
								GameMain.I.ScriptManager.LoadAndStart( Data.ResourceID.Revive_dat );
								_player.Revive();
								GameMain.I.GameData.User.Jewel -= Data.DungeonData.RevivalNeedJewel;
								GameMain.I.MessageWindow.Open( true );
								GameMain.I.MessageWindow.Clear();
								GameMain.I.MessageWindow.Close();
								GameMain.I.GameData.Dungeon.ReviveUsedJewel += Data.DungeonData.RevivalNeedJewel;
								GameMain.I.GameData.Dungeon.ReviveTimes += 1;
								Record( DungeonData.ActionType.Revive, 0 );
								GameMain.I.SaveGameSaveData(0);
								_state = State.WaitRevival;
							}
							else{
								GameMain.I.MessageWindow.Clear();
								GameMain.I.MessageWindow.AddMessage( GameMain.I.TextManager.GetText(TextD.LackOfJewel), MessageWindow.SetType.AsIs );
								_branch = new BranchMenu( GameMain.I.TextManager.GetText(TextD.YesNo) );
								_branch.OpenNoCursor( true, false );
								_state = State.ConfirmPurchase;
							}
						}
						else{
							GameMain.I.MessageWindow.Close();
							GameMain.I.DefaultFade.FadeOut( 6 );
							GameMain.I.SoundManager.StopBgm();
							GameMain.I.SoundManager.LoadAndPlay( JingleID.jin_lose, false );
							GameMain.I.GameData.Player.Copy( _player.PlayerData );
							_state = State.GotoTown;
						}
					}
					break;
				case State.WaitRevival:
					// Counts the displayed jewels down by one per frame to the real total: 50
					// shown and 40 owned takes 10 frames. Play then waits for the revive script to
					// finish.
					if(GameMain.I.GameData.User.Jewel < GameMain.I.UIPannel.Jewel){
						GameMain.I.UIPannel.Jewel -= 1;
					}
					else{
						if(!GameMain.I.ScriptManager.IsBusy){
							_state = State.Normal;
							IsPlayable = true;
							GameMain.I.UIPannel.SetGold();
						}
					}
					break;
				case State.ConfirmPurchase:
					// Yes opens the add-on purchase menu, registered for update and drawing. No
					// ends the run like a refused revival. The branch is disposed either way.
					if(_branch.IsSelected){
						GameMain.I.MessageWindow.Close();
						if(_branch.SelectNo == 0){
							_addonMenu = new AddonMenuWindow( _player );
							_addonMenu.Create();
							_addonMenu.Open();
							GameMain.I.ActorManager.Regist( _addonMenu );
							GameMain.I.RootLayer.Regist( _addonMenu, LayerID.UIMenu, "Addon" );
							_state = State.PurchaceJewel;
						}
						else{
							GameMain.I.DefaultFade.FadeOut( 6 );
							GameMain.I.SoundManager.StopBgm();
							GameMain.I.SoundManager.LoadAndPlay( JingleID.jin_lose, false );
							GameMain.I.GameData.Player.Copy( _player.PlayerData );
							_state = State.GotoTown;
						}
						_branch.Dispose();
						_branch = null;
					}
					break;
				case State.PurchaceJewel:
					// When the purchase menu closes, it is unregistered and disposed, and Death
					// shows the revival prompt again with the updated jewel count.
					if(!_addonMenu.IsOpen){
						GameMain.I.ActorManager.Remove( _addonMenu );
						GameMain.I.RootLayer.Remove( _addonMenu );
						_addonMenu.Dispose();
						_addonMenu = null;

						_state = State.Death;
					}
					break;
				case State.Save:
					// Runs for a single frame: it writes the break save, shows the second break
					// message and moves to GotoTitle, which waits for the message.
					GameMain.I.GameData.User.IsDungeonBreak = true;
					GameMain.I.SaveDungeonSaveData(0);
					GameMain.I.MessageWindow.Clear();
					GameMain.I.MessageWindow.AddMessageNowait( TextC.System_Break_002, MessageWindow.SetType.PostPageWait );
					_state = State.GotoTitle;
					break;
				case State.BreakOut:
				case State.Giveup:
					// Break-out fades to white with FadeOut(1) and no jingle; give-up uses
					// FadeOut(6) with the lose jingle. GotoTown resets the fade colour to black.
					if(!GameMain.I.MessageWindow.IsBusy){
						GameMain.I.MessageWindow.Close();
						if(_state == State.BreakOut)
						{
							GameMain.I.DefaultFade.Color = rColors.White;
							GameMain.I.DefaultFade.FadeOut( 1 );
							GameMain.I.SoundManager.StopBgm();
						}
						else
						{
							GameMain.I.DefaultFade.FadeOut( 6 );
							GameMain.I.SoundManager.StopBgm();
							GameMain.I.SoundManager.LoadAndPlay( JingleID.jin_lose, false );
						}
						GameMain.I.GameData.Player.Copy( _player.PlayerData );
						_state = State.GotoTown;
					}
					break;
				case State.GotoTown:
					// Waits for the fade. A non-negative Trophy adds a ranking entry with
					// FloorNumber + 1 and the _alive outcome, and then DeathReset(_alive) runs
					// before the town scene is requested. Returning false signals that the dungeon
					// is finished.
					if(!GameMain.I.DefaultFade.IsBusy){
						GameMain.I.DefaultFade.Color = rColors.Black;
						if(0 <= (int)_data.Trophy){
							GameMain.I.GameData.User.DungeonPlayInfoList[(int)DungeonID].Ranking.Regist(
									_alive, _floor.FloorNumber + 1, _player.PlayerData );
						}

						GameMain.I.GameData.DeathReset(_alive);
						GameMain.I.UIPannel.SetGold();
						TownScene.InitData init = new TownScene.InitData();
						init.isMap = true;
						init.place = _data.Return;
						GameMain.I.SceneManager.JumpScene( (int)SceneID.Town, init );
						return false;
					}
					break;
				case State.GotoEvent:
					// Saves exactly as a floor transition does, so returning from the event
					// resumes the run through LoadBreakData's transition path.
					if(!GameMain.I.DefaultFade.IsBusy){
						GameMain.I.GameData.Player.Copy( _player.PlayerData );
						GameMain.I.GameData.User.IsDungeonBreak = true;
						GameMain.I.GameData.Dungeon.IsFloorTransition = true;
						GameMain.I.SaveDungeonSaveData(0);
						TownScene.InitData init = new TownScene.InitData();
						init.isMap = false;
						init.script = _eventScript;
						GameMain.I.SceneManager.JumpScene( (int)SceneID.Town, init );
						return false;
					}
					break;
				case State.GotoTitle:	// Save->GotoTitle->
					// After the break message, game data is reset as a non-surviving exit and the
					// title scene is requested in return mode.
					if(!GameMain.I.MessageWindow.IsBusy){
						TitleScene.InitData init = new TitleScene.InitData();
						init.isReturn = true;
						GameMain.I.GameData.DeathReset(false);
						GameMain.I.DefaultFade.FadeOut( 1 );
						GameMain.I.SceneManager.JumpScene( (int)SceneID.Title, init );
						return false;
					}
					break;
				case State.WaitNormal:
					if(!GameMain.I.MessageWindow.IsBusy){
						GameMain.I.MessageWindow.Close();
						_state = State.Normal;
					}
					break;
			}

			if(_player != null && _player.IsDash){
				Speed = 20;
			}
			else if(_player != null && _player.IsWait){
				Speed = 5;
			}
			else{
				Speed = 1;
			}

			// Once the pad has consumed every recorded action, the run becomes live: recording
			// resumes, scripts stop skipping, and a faded-out screen fades back in.
			if(IsLoadingBackup || IsReplay){
				if(Input.IsEnd){
					IsLoadingBackup = IsReplay = false;
					GameMain.I.ScriptManager.IsSkip = false;
					if(GameMain.I.DefaultFade.IsFadeOut){
						GameMain.I.DefaultFade.FadeIn(1);
					}
				}
			}

			// The floor updates every frame after the state switch, including during prompts. The
			// method returns true unless a scene jump was requested above.
			_floor.Update(dlt);
			return true;
		}
	}
}

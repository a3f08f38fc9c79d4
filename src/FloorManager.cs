/*
 * Runs one dungeon floor. Initialize builds the map, character and object managers, links their
 * render layers and hands them to the script manager. Create(no) then refills the floor from the
 * matching floor database entry: enemies, items, traps, stairs, a possible merchant, and a
 * possible monster house room. Update advances the Turn coroutine through _turnProcessor while
 * play is allowed, triggers the monster house, limits rendering to the area around each player and
 * refreshes the UI panel. Floor changes and exits are passed to DungeonManager, and Dispose frees
 * textures, layers and both factory singletons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// フロアマネージャー
	/// </summary>
	public class FloorManager : IDisposable
	{
		DungeonManager _dungeonManager;
		/// <summary>
		/// Holds the current Turn() enumerator. It is replaced in Initialize, Create and ResetTurn,
		/// and in Update each time a turn runs to completion.
		/// </summary>
		private TurnProcessor<bool> _turnProcessor = new TurnProcessor<bool>();
		public int FloorNumber { get { return _floorNumber; } }
		/// <summary>
		/// Zero-based: the UI shows no + 1, and event data is matched with ed.Floor - 1.
		/// </summary>
		private int _floorNumber;
		/// <summary>
		/// Index of the floor database entry chosen in Create. It is also used as the item
		/// factory's FloorRank.
		/// </summary>
		private int _floorIndex;
		public MapManager MapManager { get; private set; } //!< マップマネージャー
		public DungeonCharacterManager CharaManager { get; private set; } //!< キャラクターマネージャー
		public MapObjectManager MapObjectManager { get; private set; } //!< マップ設置物マネージャー
		public DungeonMapData Map { get; private set; } //!< マップ
		JaldaVel.Data.FloorData _floorData;
		/// <summary>
		/// Dispose and Create free a texture ID only when its int value is zero or more.
		/// </summary>
		private Data.ResourceID _panelBGResID = Data.ResourceID.__NONE__;
		/// <summary>
		/// Room index of a monster house that has not been triggered yet, or -1 when there is none
		/// or it has already fired.
		/// </summary>
		int _monsterHouseRoomNo;
		private rTexture _panelBG;

		public BattlePanel BattlePanel { get; protected set; }
		/// <summary>
		/// Root of the floor's drawing, using the UI camera. It holds BattlePanel and
		/// _characterLayer; _characterLayer uses the default camera and holds _layerStage, which
		/// holds the dungeon, object and character renderers.
		/// </summary>
		private rRenderLayer _layer = new rRenderLayer("FloorLayer");
		public rIRenderer Renderer { get { return _layer; } }
		private rRenderLayer _characterLayer = new rRenderLayer("FloorCharacterLayer");

		private rRenderStage _layerStage = new rRenderStage("FloorStage");
		CutSprite _cmnCutSprite;
		private rResourceTag _resTag = new rResourceTag("FloorManager");
		private Data.ResourceID _mapchipTexID = Data.ResourceID.__NONE__;
		DungeonDBSet _dbset;
		rDatabase<Data.SkillData> _skillDB;
		DungeonRenderer _dungeonRenderer;
		SightRenderer _sightRenderer;

		public bool IsPlayable { get; set; }
		//! ターンエンドしたか
		public bool IsTurnEnd { get; protected set; }
		/// <summary>
		/// Only stores the manager. Initialize must run before any other member is used.
		/// </summary>
		public FloorManager(DungeonManager dm) : base()
		{
			_dungeonManager = dm;
		}
		~FloorManager()
		{
		}
		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(DungeonDBSet dbset)
		{
			// The map and character manager are created first because the later constructors take
			// them as arguments.
			MapManager = new MapManager();
			Map = new DungeonMapData();
			CharaManager = new DungeonCharacterManager(this.MapManager, this, GameMain.I.IconSymbolSprite);
			MapObjectManager = new MapObjectManager(Map,GameMain.I.IconSymbolSprite);

			_dungeonRenderer = new DungeonRenderer(Map, CharaManager);
			BattlePanel = new BattlePanel();

			_turnProcessor.Set(Turn());
			_layer.Regist(BattlePanel, 4, "Floor");
			_layer.Regist(_characterLayer, 4, "Floor");
			_characterLayer.Regist(_layerStage, 4, "Floor");
			_layerStage.Regist(_dungeonRenderer, 4);
			_layerStage.Regist(MapObjectManager.RenderLayer, 4);
			_layerStage.Regist(CharaManager.RenderLayer, 4);

			_sightRenderer = new SightRenderer();
			_sightRenderer.Create();
			// The sight and minimap renderers sit on the shared root layer rather than _layer, so
			// Dispose removes them from RootLayer one by one.
			GameMain.I.RootLayer.Regist(_sightRenderer, 8, "Sight");
			GameMain.I.RootLayer.Regist(Map.Renderer, 8, "MiniMap");

			_characterLayer.Camera = GameMain.I.DefaultCamera;
			_layer.Camera = GameMain.I.UICamera;
			_dbset = dbset;
			// The skill database is taken through _resTag, so the _resTag.Free call in Dispose
			// releases it.
			_skillDB = _resTag.Get<rDatabase<Data.SkillData>>("SkillDB");
			CharaManager.SetDB(_dbset.Enemy, _skillDB);
			// Both factories become singletons bound to this Map. Dispose destroys them.
			FloorItemFactory.CreateInstance(_dbset,Map);
			TrapObjectFactory.CreateInstance(_resTag.Get<rDatabase<Data.TrapData>>("TrapDB"),Map);
			LogueScriptManager sm = GameMain.I.ScriptManager;
			sm.Camera = GameMain.I.DefaultCamera;
			sm.CharaManager = CharaManager;
			sm.MapObjectManager = MapObjectManager;
			sm.Map = Map;
			sm.Floor = this;
			sm.Set();
		}
		/// <summary>
		/// 消去
		/// </summary>
		public void Dispose()
		{
			// Teardown releases the script manager, renderers, textures, layers and factories,
			// then the managers. Every owned field is nulled after disposal.
			GameMain.I.ScriptManager.Reset();
			if (_sightRenderer != null) {
				GameMain.I.RootLayer.Remove(_sightRenderer);
				_sightRenderer.Dispose();
				_sightRenderer = null;
			}

			if (_cmnCutSprite != null) {
				_cmnCutSprite.Dispose();
				_cmnCutSprite = null;
			}

			// Only frees the mapchip and panel textures when Create actually assigned a
			// non-negative ID.
			if (0 <= (int)_mapchipTexID) {
				rResourceManager.I.Free<rTexture>((int)_mapchipTexID, "Common", "Dungeon");
				_mapchipTexID = Data.ResourceID.__NONE__;
			}
			if (0 <= (int)_panelBGResID) {
				rResourceManager.I.Free<rTexture>((int)_panelBGResID, "Common", "Dungeon");
				_panelBGResID = Data.ResourceID.__NONE__;
			}
			_layer.Dispose();
			FloorItemFactory.DestroyInstance();
			TrapObjectFactory.DestroyInstance();
			MapManager = null;
			if(Map != null) {
				GameMain.I.RootLayer.Remove(Map.Renderer);
				Map.Dispose();
				Map = null;
			}
			if (CharaManager != null) {
				CharaManager.Dispose();
				CharaManager = null;
			}
			if(MapObjectManager != null) {
				MapObjectManager.Dispose();
				MapObjectManager = null;
			}
			if (_dungeonRenderer != null) {
				_dungeonRenderer.Dispose();
				_dungeonRenderer = null;
			}
			_skillDB = null;
			_resTag.Free();
		}
		/// <summary>
		/// プレイヤーキャラの追加
		/// </summary>
		/// <param name="player"></param>
		public void AddPlayer(DungeonPlayerCharacter player)
		{
			CharaManager.AddPlayer(player);
			// The sight renderer follows the player added most recently.
			_sightRenderer.Target = player;
		}
		/// <summary>
		/// 作成
		/// </summary>
		/// <param name="no"></param>
		public bool Create(int no)
		{
			// Clears the previous floor. Map and _dungeonRenderer are disposed here but reused
			// later through Map.Initialize and _dungeonRenderer.Create.
			CharaManager.Clear();
			MapObjectManager.Clear();
			Map.Dispose();
			_dungeonRenderer.Dispose();

			int index;
			// Takes the first entry whose FloorMax is greater than no. For example, with FloorMax
			// values 5, 10 and 20, no = 7 stops at index 1.
			for (index = 0; index < _dbset.Floor.Length; index++) {
				if (no < _dbset.Floor.GetData(index).FloorMax) break;
			}
			Data.FloorData floorData = _dbset.Floor.GetData(index);
			_floorData = floorData;
			_floorIndex = index;

			GameMain.I.SoundManager.LoadAndPlay(floorData.Bgm, true);
			// The new mapchip texture is fetched before the old ID is freed.
			Data.ResourceID oldID = _mapchipTexID;
			_mapchipTexID = floorData.MapchipTexture;
			_dungeonRenderer.MapchipTexture = _resTag.Get<rTexture>((int)_mapchipTexID, "Common");
			if (0 <= (int)oldID) {
				_resTag.Free<rTexture>((int)oldID, "Common");
			}

			MapManager.Initialize(CharaManager, Map, MapObjectManager);
			CharaManager.Initialize(no, floorData.EnemyAddTurn);
			FloorItemFactory.I.FloorRank = _floorIndex;

			_floorNumber = no;

			FloorGenerator fg = new FloorGenerator();
			// The generator's tile map and room list become the map contents. Every later
			// placement step reads rooms from the map.
			fg.Generate(floorData);
			Map.Initialize(fg.TileMap, fg.RoomList);
			int numEnemies = GameMain.I.Random.Next(floorData.EnemyInitMin, floorData.EnemyInitMax);
			for (int i = 0; i < numEnemies; ++i) {
				EnemyCharacter e = CharaManager.AddRandomEnemy();
				// 眠っている個体を出現させる
				if (GameMain.I.Random.Next(0, 9999) < 3000) {
					e.InitSleep();
				}
			}

			int itemNum = GameMain.I.Random.Next(5, 7);
			for (int i = 0; i < itemNum; i++) {
				MapObjectManager.Add(FloorItemFactory.I.CreateRandomObject());
			}
            // 出現パターンの決定
            index = 0;
            // Uses the first trap table row whose Floor is at least no. If no row matches, index
            // stays 0.
            for (int i = 0; i < Data.FloorTrapData.sNumberAtFloorList.Length; i++) {
                if (no <= Data.FloorTrapData.sNumberAtFloorList[i].Floor) {
                    index = i;
                    break;
                }
            }

            int trapNum = GameMain.I.Random.Next(Data.FloorTrapData.sNumberAtFloorList[index].Min, Data.FloorTrapData.sNumberAtFloorList[index].Max);
			for (int i = 0; i < trapNum; i++) {
				MapObjectManager.Add(TrapObjectFactory.I.CreateRandom());
			}

            // 下り階段の配置
            EventObject stairs = new EventObject(Data.IconSymbolCut.Stair, Data.ResourceID.onStairs_dat, Data.ResourceID.__NONE__, Map);
			stairs.SetMapColor(Data.DungeonData.MapStairColor);
			MapObjectManager.Add(stairs);
			Map.Stairs.Add(stairs);

			// A merchant appears when no + 1 is a multiple of 5 (no = 4, 9, 14, shown as floors 5,
			// 10, 15), and only if the dungeon has a non-negative ChapmanID. Its stock comes from
			// that ID's catalog.
			if (0 < _floorNumber && ((_floorNumber + 1) % 5 == 0)) {
				Data.ChapmanID cid = _dungeonManager.ChapmanID;
				if (0 <= (int)cid) {
					DungeonNPCharacter chapman = new DungeonNPCharacter((int)cid,
															GameMain.I.Database.CharacterDB.GetData(8),
															Data.ResourceID.chapman001_dat,
															this);
					Data.ChapmanData cd = _dungeonManager.ChapmanDB.GetData((int)cid);
					for (int i = 0; i < cd.Catalog.Length; i++) {
						chapman.Status.AddItem(ItemFactory.Create(cd.Catalog[i].Type, (int)cd.Catalog[i].ID));
					}
					CharaManager.Add(chapman);
				}
			}
			// Objects and characters added so far, including the stairs and the merchant, are
			// spread over shuffled rooms. Turn order is then reset for the placed characters.
			SetRandomLocation<MapObjectBase>(MapObjectManager);
			SetRandomLocation<CharacterBase>(CharaManager);
			CharaManager.ResetTurn();
			// floorData.MonsterHouse acts as a chance compared against a 0–99 roll.
			if (GameMain.I.Random.Next(0, 99) < floorData.MonsterHouse) {
				int roomNo = GameMain.I.Random.Next(0, Map.RoomNum - 1);
				numEnemies = GameMain.I.Random.Next(9, 12);
				// OrderBy buffers the whole filtered sequence at the first MoveNext. The occupancy
				// check therefore sees the room before any of these enemies is added. The random
				// sort key shuffles the free land tiles, and Take keeps up to numEnemies of them.
				IEnumerable<TilePos> posList = Map.GetRoomPosList(roomNo).Where(p => Map.IsLand(p) && CharaManager.GetObjectAtPos(p) == null)
												.OrderBy(p => GameMain.I.Random.Next(0, 999)).Take(numEnemies);
				foreach (TilePos pos in posList) {
					EnemyCharacter e = CharaManager.AddRandomEnemy();
					e.SetPosition(pos);
					// 起こしてあげない
					e.Status.IsSleep = true;
				}
				int itemNum2 = GameMain.I.Random.Next(10, 15);
				// Items and traps are checked against MapObjectManager, so an item or trap can
				// share a tile with an enemy, but not with another item or trap.
				posList = Map.GetRoomPosList(roomNo).Where(p => Map.IsLand(p) && MapObjectManager.GetObjectAtPos(p) == null)
												.OrderBy(p => GameMain.I.Random.Next(0, 999)).Take(itemNum2);
				foreach (TilePos pos in posList) {
					MapObjectBase item = FloorItemFactory.I.CreateRandomObject();
					MapObjectManager.Add(item);
					item.SetPosition(pos);
				}

				int trapNum2 = GameMain.I.Random.Next(3, 5);
				posList = Map.GetRoomPosList(roomNo).Where(p => Map.IsLand(p) && MapObjectManager.GetObjectAtPos(p) == null)
												.OrderBy(p => GameMain.I.Random.Next(0, 999)).Take(trapNum2);
				foreach (TilePos pos in posList) {
					TrapObject trap = TrapObjectFactory.I.CreateRandom();
					MapObjectManager.Add(trap);
					trap.SetPosition(pos);
				}
				_monsterHouseRoomNo = roomNo;
				CharaManager.Players.ForEach(p => { p.SetPosition(p.Pos); });
			} else {
				_monsterHouseRoomNo = -1;
			}
			GameMain.I.MessageWindow.Clear();
			// Map.Create runs after all placement so that it sees the final layout.
			Map.Create(_dungeonManager.Player, CharaManager, MapObjectManager);
			_dungeonRenderer.Create();

			// Same swap pattern as the mapchip texture: the new one is loaded first, then the old
			// ID is freed.
			oldID = _panelBGResID;
			_panelBGResID = floorData.BattlePanelTexture;
			_panelBG = rResourceManager.I.Get<rTexture>((int)_panelBGResID, "Common", "Dungeon");
			if (0 <= (int)oldID) {
				rResourceManager.I.Free<rTexture>((int)oldID, "Common", "Dungeon");
			}
			BattlePanel.Set(_panelBG);

			GameMain.I.UIPannel.FloorNumber = no + 1;
			// Start events whose one-based Floor equals no + 1 and whose Script value is positive
			// are each loaded and started.
			foreach (Data.DungeonEventData ed in _dbset.EventData.DB) {
				if (ed.Timing == Data.EventTiming.Start && (ed.Floor - 1) == no && 0 < (int)ed.Script) {
					GameMain.I.MessageWindow.Clear();
					GameMain.I.ScriptManager.LoadAndStart(ed.Script);
				}
			}
			// Each new floor begins with a fresh turn and with IsTurnEnd set to true.
			_turnProcessor.Set(Turn());
			IsTurnEnd = true;
			return true;
		}
		/// <summary>
		/// 次の階
		/// </summary>
		public bool NextFloor()
		{
			DungeonManager.I.Record(DungeonData.ActionType.ChangeFloor, 1, 0);
			// Going down goes through ChangeFloor so that exit events of the current floor can
			// take over. Going up calls the dungeon manager directly and never checks exit events.
			return ChangeFloor(FloorNumber + 1, FloorNumber);
		}
		/// <summary>
		/// 前の階
		/// </summary>
		public bool PrevFloor()
		{
			DungeonManager.I.Record(DungeonData.ActionType.ChangeFloor, -1, 0);
			return _dungeonManager.ChangeFloor(_floorNumber - 1);
		}
		/// <summary>
		/// フロアを変更する
		/// </summary>
		public bool ChangeFloor(int no, int from)
		{
			// The first exit event for floor `from` replaces the floor change entirely. It returns
			// true without changing floors.
			foreach (Data.DungeonEventData ed in _dbset.EventData.DB) {
				if (ed.Timing == Data.EventTiming.Exit && (ed.Floor - 1) == from && 0 < (int)ed.Script) {
					_dungeonManager.JumpEvent(ed.Script);
					return true;
				}
			}
			return _dungeonManager.ChangeFloor(no);
		}
		/// <summary>
		/// 脱出する
		/// </summary>
		public bool BreakOut()
		{
			_dungeonManager.Exit(DungeonManager.RetireReason.BreakOut);
			return true;
		}
		/// <summary>
		/// 引退する
		/// </summary>
		public bool Retire()
		{
			_dungeonManager.Exit(DungeonManager.RetireReason.GiveUp);
			return true;
		}
		public bool Break()
		{
			_dungeonManager.Exit(DungeonManager.RetireReason.Break);
			return true;
		}
		/// <summary>
		/// ゲームオーバー
		/// </summary>
		public bool GameOver()
		{
			IsPlayable = false;
			_dungeonManager.Exit(DungeonManager.RetireReason.Death);
			return true;
		}
		/// <summary>
		/// ターンをリセットする
		/// </summary>
		public void ResetTurn()
		{
			_turnProcessor.Set(Turn());
			CharaManager.ResetTurn();
		}
		/// <summary>
		/// フロアをもう一度読み込む
		/// </summary>
		[System.Diagnostics.ConditionalAttribute("USE_DEBUG_MENU")]
		public void ResetFloor()
		{
			// ConditionalAttribute removes calls to this and ChangeFloorWithCheck unless
			// USE_DEBUG_MENU is defined.
			_dungeonManager.ChangeFloor(_floorNumber);
		}
		/// <summary>
		/// フロアを変更する
		/// </summary>
		[System.Diagnostics.ConditionalAttribute("USE_DEBUG_MENU")]
		public void ChangeFloorWithCheck(int no)
		{
			// Setting the number to no - 1 makes NextFloor target no, and checks exit events of
			// floor no - 1.
			_floorNumber = no - 1;
			NextFloor();
		}
		/// <summary>
		/// 更新
		/// </summary>
		public bool Update(float delta)
		{
			BattlePanel.Update(delta);
			// A local copy, so a busy message window or script blocks only this frame's turn step
			// while IsPlayable itself stays unchanged.
			bool isPlayable = IsPlayable;
			if (!_dungeonManager.IsLoadingBackup && GameMain.I.MessageWindow.IsBusyWithoutScroll) {
				isPlayable = false;
			}
			if (GameMain.I.ScriptManager.IsBusy) {
				isPlayable = false;
			}
			// When the floor entry has a WidthMax of zero, Update stops after the battle panel: no
			// turn, character, object, map or UI updates run.
			if (_floorData.WidthMax == 0) {
				return true;
			}

			if (isPlayable) {
				// Turn() advances the coroutine one step. When it is finished, a new Turn is set
				// and IsTurnEnd marks the boundary.
				if (_turnProcessor.Turn()) {
					IsTurnEnd = false;
				} else {
					_turnProcessor.Set(Turn());
					IsTurnEnd = true;
				}

				// Entering the monster house room wakes every character in it unless the player is
				// silent. Either way, it switches to battle music and reveals the map, enemies and
				// items. Setting -1 makes this happen once, and the script is skipped while a
				// backup is loading.
				if (!GameMain.I.ScriptManager.IsBusy && IsPlayable && 0 <= _monsterHouseRoomNo) {
					CharacterBase chara = CharaManager.Players.Find(p => p.BelongRoomNo == _monsterHouseRoomNo);
					if (chara != null) {
						if (!chara.Status.IsSilent) {
							foreach (CharacterBase c in CharaManager.GetEnumerable().Where(c => c.BelongRoomNo == _monsterHouseRoomNo)) {
								c.Status.IsSleep = false;
							}
						}
						GameMain.I.SoundManager.LoadAndPlay(Sound.BgmID.bgm_battle,true);
						Map.IsGraspMap = Map.IsGraspEnemy = Map.IsGraspItem = true;
						_monsterHouseRoomNo = -1;
						if(!DungeonManager.I.IsLoadingBackup) {
							GameMain.I.ScriptManager.LoadAndStart(Data.ResourceID.monsterHouse_001_dat);
						}
					}
				}
			}
			// Only characters run at the dungeon speed multiplier; objects and the map use the raw
			// delta.
			CharaManager.Update(delta * _dungeonManager.Speed);
			MapObjectManager.Update(delta);
			Map.Update(delta);
			// Renderers are cleared, then re-enabled inside each player's sight rectangle clipped
			// to 7 tiles either side. For example, sight x 0–20 and player x 3 gives r.x = max(0,
			// -4) = 0 and width min(20, 10) - 0 = 10.
			CharaManager.ClearRenderer();
			MapObjectManager.ClearRenderer();
			foreach (DungeonPlayerCharacter p in CharaManager.Players) {
				rRecti sr = p.Sight;
				rRecti r = new rRecti(Math.Max(sr.x, p.Pos.x - 7), Math.Max(sr.y, p.Pos.y - 7), 0, 0);
				r.width = Math.Min(sr.right, p.Pos.x + 7) - r.x;
				r.height = Math.Min(sr.bottom, p.Pos.y + 7) - r.y;
				List<TilePos> gates = null;
				if (0 <= p.BelongRoomNo) {
					gates = Map.GetGateList(p.BelongRoomNo);
				}
				CharaManager.SetAroundRenderer(r, gates);
				MapObjectManager.SetAroundRenderer(r, gates);
			}

			// The UI reads Players[0], so at least one player must exist.
			GameMain.I.UIPannel.Hp = CharaManager.Players[0].Status.Hp;
			GameMain.I.UIPannel.MaxHp = CharaManager.Players[0].Status.MaxHp;
			GameMain.I.UIPannel.Level = CharaManager.Players[0].Status.Level;
			GameMain.I.UIPannel.Gold = CharaManager.Players[0].Status.Gold;
			return true;
		}
		/// <summary>
		/// ターン管理
		/// </summary>
		protected IEnumerator<bool> Turn()
		{
			// Coroutine for one full turn: it clears tile reservations, updates the map, and steps
			// every character through a nested processor, yielding true per step. Update therefore
			// advances one step per frame, and the end-of-turn hooks run last.
			Map.ClearTileReserved();
			Map.TurnUpdate();
			TurnProcessor<bool> turn = new TurnProcessor<bool>();
			turn.Set(CharaManager);
			while (turn.Turn()) {
				yield return true;
			}
			CharaManager.FinishTurn();
			MapObjectManager.FinishTurn();
		}

		private void SetRandomLocation<T>(MapObjectManagerBase<T> mom) where T : iMapObject
		{
			TilePos pos;
			// Builds room IDs 0..RoomNum-1 and shuffles them by swapping each slot with a random
			// index.
			int[] ids = new int[Map.RoomNum];
			for (int i = 0; i < ids.Length; i++) {
				ids[i] = i;
			}
			for (int i = 0; i < ids.Length; i++) {
				int t0 = GameMain.I.Random.Next(0, ids.Length - 1);
				int t1 = ids[i];
				ids[i] = ids[t0];
				ids[t0] = t1;
			}
			// With no more objects than rooms, each object gets its own room. With more objects,
			// IDs cycle and used tiles are tracked so that objects sharing a room don't share a
			// tile.
			HashSet<TilePos> placedPoses = null;
			if (Map.RoomNum < (mom.Count)) {
				placedPoses = new HashSet<TilePos>();
			}
			int index = 0;
			foreach (T b in mom.GetEnumerable()) {
				iMapObject obj = b;
				// Wraps round-robin over the shuffled rooms.
				if (ids.Length <= index)
					index = 0;
				int id = ids[index];
				TilePos[] list = Map.GetRoomPosList(id).ToArray();
				// Picks random room tiles until one is land and, when tracking, not already taken.
				do {
					pos = list[GameMain.I.Random.Next(0, list.Length - 1)];
				} while (!Map.IsLand(pos) || (placedPoses != null && placedPoses.Contains(pos)));
				obj.SetPosition(pos);
				if (placedPoses != null) {
					placedPoses.Add(pos);
				}
				index++;
			}
		}
	}
}

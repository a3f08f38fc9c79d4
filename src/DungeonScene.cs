/*
 * Runs the dungeon scene as a chain of per-frame steps held in _update. Load recreates the
 * DungeonManager singleton, registers its renderer, stores the start options and starts reading
 * the dungeon resource file. Load must run before Update, since Update only calls _update. The
 * steps then wait for that file, load the database and start the manager's loading, wait for the
 * manager, build or restore the floor, and, once any fade is done, start the floor and hand over
 * to UpdateProc. Unload frees the scene's resources and keeps the manager only when the next scene
 * is DungeonStatus.
 */
using Alvanix.rLib;
using JaldaVel.Data;
using System;

namespace JaldaVel {
	[rSceneItem(SceneID.Dungeon)]
	public class DungeonScene : rIScene {
		public class InitData {
			public bool isLoad = false;
			public bool isReplay = false;
			public bool isResume = false;
			public DungeonID dungeon = DungeonID.Dungeon_001;
			public int floor = 0;
		}
		rBindFile _dungeonRes = null;
		rDatabase<Data.DungeonData> _dungeonDB = null;
		DungeonManager _dungeonManager = null;

		bool _isLoad = false;
		bool _isReplay = false;
		bool _isResume = false;
		DungeonID _dungeonID = DungeonID.Dungeon_001;
		int _startFloor = 0;

		Action<float> _update = null;

		public DungeonScene() {
		}

		~DungeonScene() {
		}

		public bool Update(float delta) {
			_update(delta);
			return true;
		}

		public bool Render() {
			return true;
		}

		public bool Load(object data) {

			DungeonManager.DestroyInstance();
			DungeonManager.CreateInstance();
			_dungeonManager = DungeonManager.I;
			GameMain.I.RootLayer.Regist(_dungeonManager.Renderer, 4, "Dungeon");

			_update = InitializeProc;

			// Without InitData only the dungeon and floor are reset; the three flags keep their
			// current values.
			var initData = data as InitData;
			if (null != initData) {
				_isLoad = initData.isLoad;
				_isReplay = initData.isReplay;
				_isResume = initData.isResume;
				_dungeonID = initData.dungeon;
				_startFloor = initData.floor;
			}
			else {
				_dungeonID = DungeonID.Dungeon_001;
				_startFloor = 0;
			}

			// シナリオ
			_dungeonRes = rResourceManager.I.Get<rBindFile>("Dungeon.res", "Dungeon");
			_dungeonRes.Decompress();
			_dungeonRes.ReadAll();

			return true;
		}

		public bool Unload() {
			GameMain.I.MessageWindow.Clear();
			GameMain.I.MessageWindow.Close();
			GameMain.I.ScriptManager.BustupManager.ClearResource();

			// _dungeonDB is only made in InitializeProc, so it is still null here if unloading
			// comes before that step has run.
			if (null != _dungeonDB) {
				_dungeonDB.UnloadData();
			}

			if (GameMain.I.SceneManager.currentSceneNo != (int)SceneID.DungeonStatus) {
				// DungeonStatusに飛ぶ以外はdungeon managerのリソースも切る
				_dungeonManager.UnloadResource();
				rResourceManager.I.FreeGroup("Dungeon");
				_dungeonManager.FinalizeThis();
				GameMain.I.RootLayer.Remove(_dungeonManager.Renderer);
				DungeonManager.DestroyInstance();
			}

			if (null != _dungeonRes) {
				rResourceManager.I.Free<rBindFile>("Dungeon.res", "Dungeon");
				_dungeonRes = null;
			}

			// The database resource is freed only if the database was built, matching its Get in
			// InitializeProc.
			if (null != _dungeonDB) {
				rResourceManager.I.Free<rResourceFile>("database/Dungeon.dat", "Dungeon");
				_dungeonDB.Dispose();
				_dungeonDB = null;
			}

			GameMain.I.ScriptManager.Unload();

			return true;
		}

		public bool Puase() {
			return true;
		}

		public bool Restart() {
			return true;
		}

		public object Backup() {
			return null;
		}

		/// <summary>
		/// Returns until the resource file finishes reading, so the database and manager loading
		/// happen once, on a later frame.
		/// </summary>
		void InitializeProc(float delta) {
			if (_dungeonRes.isReading) {
				return;
			}

			_dungeonDB = new rDatabase<Data.DungeonData>(Data.DungeonData.CreateDB);
			_dungeonDB.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/Dungeon.dat", "Dungeon"));

			// ダンジョンデータの生成
			_dungeonManager.DungeonID = _dungeonID;
			_dungeonManager.LoadResource(_dungeonDB.GetData((int)_dungeonID));
			_update = delta2 => {
				if (_dungeonManager.IsLoading) {
					return;
				}

				// Initialize gets true for both a save load and a resume.
				_dungeonManager.Initialize(_isLoad | _isResume);

				if (_isLoad) {
					// ロード
					_dungeonManager.LoadBreakData(_isReplay);
				}
				else {
					// 新規開始
					_dungeonManager.CreateFloor(_startFloor);
				}
				if (false == _isLoad || _isReplay) {
					// ロードからの開始時はリプレイを除きここでフェードインしない
					GameMain.I.DefaultFade.FadeIn(1.0f);
				}
				// The manager keeps updating while the fade runs; StartFloor is called only once
				// the fade is idle.
				_update = d => {
					_dungeonManager.Update(d);
					if (GameMain.I.DefaultFade.IsBusy) {
						return;
					}
					// 各種開始
					_dungeonManager.StartFloor();
					_update = UpdateProc;
				};
			};
		}

		void UpdateProc(float delta) {

			_dungeonManager.Update(delta);
		}
	}
}

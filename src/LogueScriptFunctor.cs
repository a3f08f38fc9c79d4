/*
 * Runs the individual commands of an event script. CallFunction maps a function id to a handler;
 * each handler reads its operands from the current sentence by advancing script.Pos, acts on the
 * game (camera, sound, messages, items, scene jumps, effects, characters, menus) and returns an
 * integer result. A handler either marks the sentence Finish or sets it to Wait with a WaitFunc
 * closure that gets the script each call and returns true while the command is still in progress.
 * Choice state is shared across calls: sel Set or Shop arms _isBranch, the next txt command shows
 * its text as a choice menu, and a later sel Get reads the pick. Effects loaded by script stay in
 * _effectList until Clean disposes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvanix;
using Alvanix.rLib;
using JaldaVel.Script;
using JaldaVel.Sound;
using JaldaVel.Data;

namespace JaldaVel
{
	/// <summary>
	/// Command handler driven by LogueScriptManager, which also supplies every world object the
	/// handlers touch through the accessors at the end of the class.
	/// </summary>
	public class LogueScriptFunctor : IFunctor
	{
		/// <summary>
		/// Owner of this functor; all camera, map, character, window and combat-context access is
		/// routed through it.
		/// </summary>
		private LogueScriptManager _manager;
		/// <summary>
		/// Effects created by eft Load; Clean disposes them and empties the list.
		/// </summary>
		private List<EffectData> _effectList = new List<EffectData>();
		/// <summary>
		/// True from a sel Set or Shop until the choice menu opened by the next txt command closes;
		/// while set, TextFunction builds a BranchMenu instead of a message.
		/// </summary>
		private bool _isBranch = false;
		/// <summary>
		/// Passed to the next BranchMenu as its cancel permission; sel Set and Shop both rewrite
		/// it.
		/// </summary>
		private bool _canCancel = false;
		/// <summary>
		/// Zero-based cursor position the next choice menu opens at; after a menu closes it takes
		/// the selected index, so a repeated menu reopens on the last choice.
		/// </summary>
		private int _branchInitPos = 0;
		/// <summary>
		/// Per-option enable flags for the next choice menu, applied by index; null leaves every
		/// option at the menu's default.
		/// </summary>
		private bool[] _branchUsables = null;
		/// <summary>
		/// Index of the last chosen option, -1 after a cancel or Clean; sel Get reports it plus
		/// one.
		/// </summary>
		private int _selectedNo = 0;

		public LogueScriptFunctor(LogueScriptManager manager)
		{
			_manager = manager;
		}

		/// <summary>
		/// Resets the choice state and disposes every effect loaded through eft Load. The list is
		/// cleared afterwards so a later Clean does not dispose the same effects again.
		/// </summary>
		public void Clean()
		{
			_isBranch = false;
			_selectedNo = -1;
			_branchInitPos = 0;
			foreach(EffectData effect in _effectList)
				effect.Dispose();
			_effectList.Clear();
		}

		/// <summary>
		/// [int] で(char)function値
		/// Pos移動もここ起因で。
		/// </summary>
		public int CallFunction(int funcId, ScriptData script, Sentence line)
		{
			// Dispatches to the handler for the function id. Each handler reads its operands from
			// script.Pos onward and leaves Pos past them; the returned int is the command's
			// result. An unknown id finishes the sentence at once and yields 0, so the script does
			// not stall on it.
			switch((Function)funcId)
			{
				case Function.wit: return WaitFunction(script, line);
				case Function.dsp: return DisplayFunction(script, line);
				case Function.snd: return SoundFunction(script, line);
				case Function.msg: return MessageFunction(script, line);
				case Function.itm: return ItemFunction(script, line);
				case Function.jmp: return JumpFunction(script, line);
				case Function.map: return MapFunction(script, line);
				case Function.eft: return EffectFunction(script, line);
				case Function.scp: return ScriptFunction(script, line);
				case Function.sel: return BranchFunction(script, line);
				case Function.chara: return CharaFunction(script, line);
				case Function.twn: return TownFunction(script, line);
				case Function.txt: return TextFunction(script, line);
				case Function.dungeon: return DungeonFunction(script, line);

				default: line.State = Sentence.EState.Finish; return 0;
			}
		}

		/// <summary>
		/// Holds the script until a condition ends: a target stops moving, a time passes, an effect
		/// finishes or the battle panel is idle.
		/// </summary>
		private int WaitFunction(ScriptData script, Sentence line)
		{
			// Under skip no wait happens at all; Skip has already marked the sentence Finish and
			// no operands are read.
			if(Skip(line)) return 0;

			Constant type = (Constant)script.GetParam(line, script.Pos++);
			switch(type)
			{
				case Constant.Move:
					// GetTarget reads the target operands; the closure returns obj.IsMove, so the
					// wait lasts while that object is moving.
					iMapObject obj = GetTarget(script, line);
					line.State = Sentence.EState.Wait;
					line.WaitFunc = (sc, ln) => obj.IsMove;
					break;

				case Constant.Time:
					// The duration is given in milliseconds. Example: 2000 becomes 2 seconds
					// normally, or 0.4 seconds when IsFast is on and the second operand is not
					// negative.
					float time = script.GetParamWithFlagConvert(line, script.Pos++);
					int isFast = script.GetParam(line, script.Pos++);
					if(!IsFast || isFast < 0) time /= 1000f; else time /= 5000f;

					line.State = Sentence.EState.Wait;
					// The captured time is decremented by each call's DeltaTime, and the wait ends
					// on the first call that takes it to zero or below.
					line.WaitFunc = (sc, ln) => 0 < (time -= sc.DeltaTime);
					break;

				case Constant.Effect:
					int no = script.GetParamWithFlagConvert(line, script.Pos++);
					// The number is the one eft Load returned, looked up again in the effect
					// manager.
					EffectData effect = GameMain.I.EffectManager.Get(no);
					line.State = Sentence.EState.Wait;
					line.WaitFunc = (sc, ln) =>
					{
						bool isPlaying = effect.IsPlaying();
						if(!isPlaying) return false;
						return true;
					};
					break;

				case Constant.BattlePanel:
					line.State = Sentence.EState.Wait;
					line.WaitFunc = (scp, sentence) => { return Floor.BattlePanel.IsBusy; };
					break;
			}

			return 0;
		}

		/// <summary>
		/// Camera and screen commands: place or attach the camera, scroll it, fade the screen or
		/// shake the UI camera.
		/// </summary>
		private int DisplayFunction(ScriptData script, Sentence line)
		{
			Constant type = (Constant)script.GetParam(line, script.Pos++);
			switch(type)
			{
				case Constant.Set:

					// Detaches the camera from every character first, so a follow target cannot
					// pull the view away from the fixed position.
					foreach(CharacterBase chara in CharaManager.GetEnumerable())
						chara.AttachCamera = null;

					int x = script.GetParamWithFlagConvert(line, script.Pos++);
					int y = script.GetParamWithFlagConvert(line, script.Pos++);

					// Tile coordinates are scaled by 48 and offset by half a tile to reach the
					// tile centre. Example: x = 3 gives (3 + 0.5) * 48 = 168.
					float cameraX = ((x + 0.5f) * 48f);
					float cameraY = ((y + 0.5f) * 48f);

					// Rebuilds the projection with the current ortho width and height, centred on
					// that point.
					Camera.SetOrthographic(cameraX - Camera.OrthoRect.width / 2, cameraX + Camera.OrthoRect.width / 2,
						cameraY + Camera.OrthoRect.height / 2, cameraY - Camera.OrthoRect.height / 2,
						Camera.Near, Camera.Far);

					line.State = Sentence.EState.Finish;
					break;

				case Constant.Attach:
					Constant targetType = (Constant)script.GetParam(line, script.Pos++);
					foreach(CharacterBase chara in CharaManager.GetEnumerable())
						chara.AttachCamera = null;

					if(targetType != Constant.False)
					{
						// Steps back one parameter so GetTarget reads the target kind again
						// together with its id. A False kind just leaves the camera detached.
						script.Pos--;
						iMapObject target = GetTarget(script, line);
						// Only a character can carry the camera; any other target leaves it
						// detached.
						if(target is CharacterBase)
						{
							CharacterBase charabase = target as CharacterBase;
							charabase.AttachCamera = Camera;
						}
					}

					line.State = Sentence.EState.Finish;
					break;

				case Constant.Move:
					int tx = script.GetParamWithFlagConvert(line, script.Pos++);
					int ty = script.GetParamWithFlagConvert(line, script.Pos++);
					int tms = script.GetParamWithFlagConvert(line, script.Pos++);

					foreach(CharacterBase chara in CharaManager.GetEnumerable())
						chara.AttachCamera = null;

					rEasing easeX = new rEasing(EasingType.Cosin);
					rEasing easeY = new rEasing(EasingType.Cosin);
					// tms is the time per tile, so the total duration grows with the distance on
					// each axis.
					float easeTime = tms / 1000f;
					rRect orthoRect = Camera.OrthoRect;
					// Distance in whole tiles from the current view centre to the goal tile.
					// Example: centre at tile 2 and tx = 6 gives 4, so with tms = 200 the X scroll
					// takes 0.8 seconds.
					int distanceX = tx - (int)((orthoRect.x + orthoRect.width / 2) / 48f);
					int distanceY = ty - (int)((orthoRect.y + orthoRect.height / 2) / 48f);
					// Skip sets a zero duration, so the first call of the wait lands on the goal
					// position.
					if(Skip(line)) easeTime = 0;

					// Eases the rect's left and bottom edges from their current values to the
					// edges that centre the goal tile, each axis with its own duration.
					easeX.Set(easeTime * System.Math.Abs(distanceX), orthoRect.x, (tx + 0.5f) * 48f - orthoRect.width / 2);
					easeY.Set(easeTime * System.Math.Abs(distanceY), orthoRect.y, (ty + 0.5f) * 48f - orthoRect.height / 2);

					line.State = Sentence.EState.Wait;
					line.WaitFunc = (sc, ln) =>
					{
						bool isMoving = easeX.Add(sc.DeltaTime);
						// Add is true while an axis still moves, so the wait lasts until both
						// have finished.
						isMoving |= easeY.Add(sc.DeltaTime);

						// Each call rebuilds the projection from the eased edges while keeping the
						// current width and height.
						Camera.SetOrthographic(easeX.Current, easeX.Current + Camera.OrthoRect.width,
							easeY.Current + Camera.OrthoRect.height, easeY.Current,
							Camera.Near, Camera.Far);

						return isMoving;
					};
					break;

				case Constant.FadeOut:
				case Constant.FadeIn:
					int tfade = script.GetParamWithFlagConvert(line, script.Pos++);
					// A negative time falls back to one second. Example: 500 gives 0.5 seconds.
					float fade = 0 <= tfade ? tfade / 1000f : 1;
					int r = script.GetParamWithFlagConvert(line, script.Pos++);
					int ga = script.GetParamWithFlagConvert(line, script.Pos++);
					int b = script.GetParamWithFlagConvert(line, script.Pos++);
					// Negative colour channels are clamped to 0 before being scaled to the 0..1
					// range.
					if(r < 0) r = 0;
					if(ga < 0) ga = 0;
					if(b < 0) b = 0;

					GameMain.I.DefaultFade.Color = new rVector4(r / 255f, ga / 255f, b / 255f, 1);

					// Skip makes the fade instant; the wait still ends through the fade's IsBusy
					// flag.
					if(Skip(line)) fade = 0;
					if(type == Constant.FadeIn)
						GameMain.I.DefaultFade.FadeIn(fade);
					else
						GameMain.I.DefaultFade.FadeOut(fade);

					line.State = Sentence.EState.Wait;
					line.WaitFunc = (scp, sentence) =>
					{
						return GameMain.I.DefaultFade.IsBusy;
					};

					break;

				case Constant.Shake:
					int tShake = script.GetParamWithFlagConvert(line, script.Pos++);
					int powerShake = script.GetParamWithFlagConvert(line, script.Pos++);
					rEasing easeShake = new rEasing(EasingType.Shake);
					// The shake runs from powerShake down to 0 over tShake milliseconds.
					easeShake.Set(tShake / 1000f, powerShake, 0);
					float now = 0;
					line.WaitFunc = (scp, sentence) =>
					{
						easeShake.Add(scp.DeltaTime);
						// Moves the UI camera only by the change since the last call; now holds
						// the previous offset. Example: previous 3 and current 5 moves it by 2.
						// When the easing ends at 0, the camera is back where it started.
						GameMain.I.UICamera.Translate(-now + easeShake.Current, -now + easeShake.Current, 0);
						now = easeShake.Current;
						return !easeShake.IsEnd;
					};
					line.State = Sentence.EState.Wait;
					break;
			}

			return 0;
		}

		/// <summary>
		/// Sound commands. The operands are read in this order: category (Bgm, Se or Jingle), then
		/// Play or Stop, then the sound id.
		/// </summary>
		private int SoundFunction(ScriptData script, Sentence line)
		{
			Constant type = (Constant)script.GetParam(line, script.Pos++);
			Constant soundType = (Constant)script.GetParam(line, script.Pos++);
			int cur = 0;
			switch(type)
			{
				case Constant.Bgm:
					// The result is the BGM that was current before this command, so a script can
					// restore it later.
					cur = (int)GameMain.I.SoundManager.CurrentBgm;
					BgmID bgm = (BgmID)script.GetParamWithFlagConvert(line, script.Pos++);
					if(soundType == Constant.Play)
					{
						// The old BGM is stopped before the new one is loaded and started.
						GameMain.I.SoundManager.StopBgm();
						GameMain.I.SoundManager.LoadAndPlay(bgm, true);
					}
					else if(soundType == Constant.Stop)
					{
						// Stopping fades the BGM out instead of cutting it; the BGM id operand is
						// read but not used on this path.
						GameMain.I.SoundManager.FadeBgm(1.5f, 1.0f, 0f);
					}

					line.State = Sentence.EState.Finish;
					break;

				case Constant.Se:
					SeID se = (SeID)script.GetParamWithFlagConvert(line, script.Pos++);
					if(soundType == Constant.Play)
						GameMain.I.SoundManager.LoadAndPlay(se, false);
					else if(soundType == Constant.Stop)
						GameMain.I.SoundManager.Stop(se);

					line.State = Sentence.EState.Finish;
					break;

				case Constant.Jingle:
					JingleID jingle = (JingleID)script.GetParamWithFlagConvert(line, script.Pos++);
					if(soundType == Constant.Play)
						GameMain.I.SoundManager.LoadAndPlay(jingle, false);
					else if(soundType == Constant.Stop)
						GameMain.I.SoundManager.Stop(jingle);

					line.State = Sentence.EState.Finish;
					break;
			}
			return cur;
		}

		/// <summary>
		/// Opens the message window with a speaker name and bust-up image, or closes both.
		/// </summary>
		private int MessageFunction(ScriptData script, Sentence line)
		{
			// Under skip no window is opened and no operands are read.
			if(Skip(line)) return 0;

			string name;
			// Looks at the next parameter without advancing; only a Close constant is consumed
			// here.
			if(line.GetType(script.Pos) == Semantics.Constant && script.GetParam(line, script.Pos) == (int)Constant.Close)
			{
				script.Pos++;
				_manager.MessageWindow.Close();
				_manager.BustupManager.MoveOut();
				line.State = Sentence.EState.Finish;
			}
			else
			{
				// The loader reads the name and moves script.Pos past it through the ref argument.
				name = _manager.Loader.GetConvertString(script, line, ref script.Pos);
				GameMain.I.MessageWindow.Name = name;
				// Bust-up ids are numbered from 1 in the script. Example: 3 selects BustupID 2.
				BustupID bustup = (BustupID)(script.GetParamWithFlagConvert(line, script.Pos++) - 1);

				_manager.MessageWindow.Open(true);
				_manager.BustupManager.Load(bustup);
				GameMain.I.MessageWindow.Clear();
				line.State = Sentence.EState.Wait;
				// The wait ends once BustupManager.MoveIn returns true for this bust-up.
				line.WaitFunc = (sc, ln) => !_manager.BustupManager.MoveIn(bustup);
			}

			return 0;
		}

		/// <summary>
		/// Adds, removes, counts or stores items for the first player, with the storage as a second
		/// source.
		/// </summary>
		private int ItemFunction(ScriptData script, Sentence line)
		{
			int cur = 0;
			Constant type = (Constant)script.GetParam(line, script.Pos++);
			// Operand order is sub-command, item type, item id; Add, Del and WarehouseItemAdd then
			// read a count.
			Data.ItemType itemtype = (Data.ItemType)script.GetParam(line, script.Pos++);
			int id = script.GetParam(line, script.Pos++);

			// Item commands always act on the first entry of Players.
			CharacterBase player = CharaManager.Players[0];
			switch(type)
			{
				case Constant.Add:
				case Constant.Del:
					int num = script.GetParamWithFlagConvert(line, script.Pos++);
					if(type == Constant.Add)
					{
						if(itemtype != Data.ItemType.FoodStuff)
						{
							// Creates one separate item per unit, so a count of 3 adds three
							// inventory entries.
							for(int i = 0; i < num; i++)
								player.Status.AddItem(ItemFactory.Create(itemtype, id));
						}
						else
						{
							// Foodstuff is kept as a count per id in the town's stock, not as item
							// objects.
							GameMain.I.GameData.Town.FoodStocks[id] += (short)num;
						}
					}
					else
					{
						int j = 0;
						while(j < num)
						{
							bool hit = false;
							// Each pass scans from index 0, removes the first match and starts
							// over; the loop stops when a pass finds no match or num items have
							// been removed.
							for(int i = 0; i < player.Status.ItemNum; i++)
							{
								IItem item = player.Status.GetItem(i);
								if(item.Type == itemtype && item.ID == id)
								{
									player.LoseItem(item);
									j++;
									hit = true;
									break;
								}
							}

							if(!hit) break;
						}

						// Whatever the inventory could not cover is taken from storage. Example:
						// num = 3 with one match held removes one from the inventory and up to two
						// from storage.
						for(int i = j; i < num; i++)
						{
							List<IItem> items = GameMain.I.GameData.Town.StorageItems;
							Predicate<IItem> func = (item) => { return item.Type == itemtype && item.ID == id; };
							int index = items.FindIndex(func);
							if(index < 0) break;
							GameMain.I.GameData.Town.StorageItems.RemoveAt(index);
						}
					}

					line.State = Sentence.EState.Finish;
					break;

				case Constant.Get:
					// A negative type or id returns the player's total item count; storage is not
					// included on this path.
					if(itemtype < 0 || id < 0)
					{
						cur = player.Status.ItemNum;
					}
					else
					{
						// Otherwise matches in the inventory and in storage are added together.
						int n = 0;
						for(int i = 0; i < player.Status.ItemNum; i++)
						{
							IItem item = player.Status.GetItem(i);
							if(item.Type == itemtype && item.ID == id)
								n++;
						}

						foreach(IItem item in GameMain.I.GameData.Town.StorageItems)
						{
							if(item.Type == itemtype && item.ID == id)
								n++;
						}

						cur = n;
					}

					line.State = Sentence.EState.Finish;
					break;

				case Constant.WarehouseItemAdd:
					// CheckStorageFlag runs before the new items go straight into storage.
					GameMain.I.GameData.Town.CheckStorageFlag();
					int addNum = script.GetParamWithFlagConvert(line, script.Pos++);
					for(int i = 0; i < addNum; ++i)
					{
						GameMain.I.GameData.Town.AddStorageItem(ItemFactory.Create(itemtype, id));
					}

					line.State = Sentence.EState.Finish;
					break;
			}

			return cur;
		}

		/// <summary>
		/// Leaves the current script: start another script resource, enter a dungeon, or return to
		/// the previous scene.
		/// </summary>
		private int JumpFunction(ScriptData script, Sentence line)
		{
			int cur = 0;
			Constant type = (Constant)script.GetParam(line, script.Pos++);
			switch(type)
			{
				case Constant.Set:
					// The savings scenario flag is copied to the town data before the new script
					// is loaded.
					GameMain.I.GameData.Town.Savings = GameMain.I.GameData.Scenario.Flags[(int)ScenarioFlagID.GameSavings];
					ResourceID id = (ResourceID)script.GetParamWithFlagConvert(line, script.Pos++);
					_manager.LoadAndStart(id, false);
					line.State = Sentence.EState.Wait;
					break;

				case Constant.Dungeon:
					DungeonID dungeon = (DungeonID)script.GetParamWithFlagConvert(line, script.Pos++);
					// A negative dungeon id returns to the previous scene instead.
					if(0 <= (int)dungeon)
					{
						// Floors are numbered from 1 in the script. Example: 1 gives floor 0 and a
						// fresh start; 3 gives floor 2 and sets isResume.
						int floor = script.GetParamWithFlagConvert(line, script.Pos++) - 1;
						DungeonScene.InitData initData = new DungeonScene.InitData();
						initData.dungeon = dungeon;
						initData.isLoad = false;
						initData.isReplay = false;
						if(0 < floor) initData.isResume = true;
						initData.floor = floor;
						GameMain.I.SceneManager.JumpScene((int)SceneID.Dungeon, initData);
					}
					else
					{
						GameMain.I.SceneManager.ReturnScene();
					}

					line.State = Sentence.EState.Finish;
					break;
			}

			return cur;
		}

		/// <summary>
		/// Loads a town map and, if asked, records it as the player's place and saves.
		/// </summary>
		private int MapFunction(ScriptData script, Sentence line)
		{
			int cur = 0;
			Constant type = (Constant)script.GetParam(line, script.Pos++);
			switch(type)
			{
				case Constant.Set:
					PlaceID id = (PlaceID)script.GetParam(line, script.Pos++);
					int save = script.GetParam(line, script.Pos++);

					TownManager.CreateMap(id, false);
					// Only a value of exactly 1 stores the place and saves, using save slot 0; any
					// other value just loads the map.
					if(save == 1)
					{
						GameMain.I.GameData.User.Place = id;
						GameMain.I.SaveGameSaveData(0);
					}

					line.State = Sentence.EState.Wait;
					// Waits while TownManager reports the map as still loading.
					line.WaitFunc = (sp, ln) =>
					{
						return TownManager.IsLoadingMap;
					};
					break;
			}

			return cur;
		}

		/// <summary>
		/// Creates effects and sets where they play, then starts or stops them.
		/// </summary>
		private int EffectFunction(ScriptData script, Sentence line)
		{
			// Under skip no effect command runs, Load included, and the result is 0.
			if(Skip(line)) return 0;

			int cur = 0;
			Constant type = (Constant)script.GetParam(line, script.Pos++);

			switch(type)
			{
				case Constant.Load:
					EffectID id = (EffectID)script.GetParamWithFlagConvert(line, script.Pos++);
					EffectData effect = GameMain.I.EffectManager.Create();
					effect.Load(id);
					_effectList.Add(effect);
					// The effect's number is returned so later wit Effect and eft commands can
					// find it.
					cur = effect.No;
					line.State = Sentence.EState.Finish;
					break;

				default:
					// Every other sub-command starts with that effect number; an unknown number
					// finishes the sentence without reading further operands.
					int n = script.GetParamWithFlagConvert(line, script.Pos++);
					EffectData effectData = GameMain.I.EffectManager.Get(n);
					// An unknown effect number ends the command.
					if(effectData == null) { line.State = Sentence.EState.Finish; break; }
					switch(type)
					{
						case Constant.Target:
							// Reads two targets in turn for the two ends of the effect; either may
							// be null, and a null end is left unset.
							iMapObject player = GetTarget(script, line);
							iMapObject enemy = GetTarget(script, line);
							if(player != null)
							{
								// The depth comes from the object's tile position with a base of
								// -4995, and the render position is shifted by -24 in y.
								float z = ZOrder.GetZOrder(player.Pos, -4995f);
								effectData.SetPlayerTarget((int)player.RenderPos.x, (int)player.RenderPos.y - 24, z);
							}
							if(enemy != null)
							{
								float z = ZOrder.GetZOrder(enemy.Pos, -4995f);
								effectData.SetEnemyTarget((int)enemy.RenderPos.x, (int)enemy.RenderPos.y - 24, z);
							}
							effectData.SetFillZ(-1000);
							line.State = Sentence.EState.Finish;
							break;

						case Constant.Map:
							int mapX = script.GetParamWithFlagConvert(line, script.Pos++);
							int mapY = script.GetParamWithFlagConvert(line, script.Pos++);
							// Tile coordinates become pixel coordinates: x is centred with +24,
							// while the y offset cancels out. Example: (2, 3) gives (72, 144).
							float mapZ = ZOrder.GetZOrder(mapX, mapY, -1000f);

							int mapx = mapX * 48 + 24;
							int mapy = mapY * 48 + 24 - 24;
							effectData.SetPlayerTarget(mapx, mapy, mapZ);
							effectData.SetEnemyTarget(mapx, mapy, mapZ);

							effectData.SetFillZ(-1000);
							line.State = Sentence.EState.Finish;
							break;

						case Constant.Coord:
							int coordX = script.GetParamWithFlagConvert(line, script.Pos++);
							int coordY = script.GetParamWithFlagConvert(line, script.Pos++);
							float coordZ = ZOrder.GetZOrder(coordX, coordY, -1000f);
							// Coord uses the two values as given, with no tile scaling.
							effectData.SetPlayerTarget(coordX, coordY, coordZ);
							effectData.SetEnemyTarget(coordX, coordY, coordZ);

							effectData.SetFillZ(-1000);
							line.State = Sentence.EState.Finish;
							break;

						case Constant.Play:
							int loop = script.GetParamWithFlagConvert(line, script.Pos++);
							// The script's loop count is passed minus one. Example: 1 becomes 0.
							effectData.Start(loop - 1);
							line.State = Sentence.EState.Finish;
							break;

						case Constant.Stop:
							if(effectData != null)
							{
								effectData.Stop();
							}

							line.State = Sentence.EState.Finish;
							break;

						case Constant.BattlePanel:
							// Both ends come from the battle panel's attacker and defender
							// positions, one unit in front of them in z, drawn with the UI camera.
							rVector3 panelPos = Floor.BattlePanel.AttackerPos;
							effectData.SetPlayerTarget((int)panelPos.x, (int)panelPos.y, (int)panelPos.z + 1);
							panelPos = Floor.BattlePanel.DiffenderPos;
							effectData.SetEnemyTarget((int)panelPos.x, (int)panelPos.y, (int)panelPos.z + 1);
							effectData.SetFillZ(panelPos.z + 1);
							effectData.SetCamera(GameMain.I.UICamera);
							line.State = Sentence.EState.Finish;
							break;
					}
					break;
			}

			return cur;
		}

		/// <summary>
		/// Script-level commands: end the script, roll a random number, reset the player, run the
		/// staff roll, unlock rewards, handle scores.
		/// </summary>
		private int ScriptFunction(ScriptData script, Sentence line)
		{
			int cur = 0;
			Constant type = (Constant)script.GetParam(line, script.Pos++);
			StaffRoll staffroll = null;
			switch(type)
			{
				case Constant.End:
					// Ends the script by setting LoadEnd to Transition.End.
					script.LoadEnd = Transition.End;
					line.State = Sentence.EState.Finish;
					break;

				case Constant.Random:
					int start = script.GetParamWithFlagConvert(line, script.Pos++);
					int end = script.GetParamWithFlagConvert(line, script.Pos++);
					// The random value is returned as the command's result.
					cur = GameMain.I.Random.Next(start, end);
					break;

				case Constant.Player:
					Constant s = (Constant)script.GetParam(line, script.Pos++);
					if(s == Constant.Init)
					{
						// Init sets the first player's level to 0 and then calls DeathReset(true)
						// on the game data.
						CharaManager.Players[0].Status.Level = 0;
						GameMain.I.GameData.DeathReset(true);
					}
					line.State = Sentence.EState.Finish;
					break;

				case Constant.Staffroll:
					staffroll = new StaffRoll();
					staffroll.IsVisible = true;
					GameMain.I.MessageWindow.Close();
					line.State = Sentence.EState.Finish;
					if(staffroll != null)
					{
						staffroll.Create();
						line.State = Sentence.EState.Wait;
						// Each call updates the staff roll; once it reports ProcEnd it is hidden
						// and disposed, the virtual pad is reenabled and the wait ends.
						line.WaitFunc = (sc, ln) =>
						{
							staffroll.Update(sc.DeltaTime);
							if(staffroll.ProcEnd)
							{
								staffroll.IsVisible = false;
								staffroll.Dispose();
								GameMain.I.VirtualPad.Use();
								return false;
							}
							return true;
						};
					}
					break;

				case Constant.Unlock:
					Constant unlockType = (Constant)script.GetParam(line, script.Pos++);
					int unlockNo = script.GetParam(line, script.Pos++);
					switch(unlockType)
					{
						case Constant.Costume:
							// The operand is an index into the costume unlock table.
							GameMain.I.GameData.User.UnlockCostume[unlockNo] = true;
							break;

						case Constant.IllustTouch:
							GameMain.I.GameData.User.UnlockIllustTouch = true;
							break;
					}

					line.State = Sentence.EState.Finish;
					break;

				case Constant.Score:
					Constant s1 = (Constant)script.GetParam(line, script.Pos++);
					switch(s1)
					{
						case Constant.Set:
							DungeonID dungeon = (DungeonID)script.GetParam(line, script.Pos++);
							int score = script.GetParam(line, script.Pos++);
							// Registers the score in the ranking of the given dungeon together
							// with the current player data.
							GameMain.I.GameData.User.DungeonPlayInfoList[(int)dungeon].Ranking.Regist(true, score, GameMain.I.GameData.Player);
							line.State = Sentence.EState.Finish;
							break;

						case Constant.Get:
							line.State = Sentence.EState.Finish;
							break;

						case Constant.View:
							BoardMenuWindow board = new BoardMenuWindow();
							board.Create();
							board.Open();
							// The board stays registered on the root layer while open; the wait
							// removes and disposes it once it closes.
							GameMain.I.RootLayer.Regist(board, 9, "trophy");
							line.State = Sentence.EState.Wait;
							line.WaitFunc = (sc, ln) =>
							{
								board.Update(sc.DeltaTime);
								if(!board.IsOpen)
								{
									GameMain.I.RootLayer.Remove(board);
									board.Dispose();
									return false;
								}

								return true;
							};
							break;
					}

					break;

				case Constant.WarehouseItemAdd:
					line.State = Sentence.EState.Finish;
					break;
			}

			return cur;
		}

		/// <summary>
		/// Arms or reads the choice menu state shared with TextFunction; every sub-command finishes
		/// the sentence at once.
		/// </summary>
		private int BranchFunction(ScriptData script, Sentence line)
		{
			int cur = 0;
			Constant type = (Constant)script.GetParam(line, script.Pos++);
			switch(type)
			{
				case Constant.Set:
					_isBranch = true;
					int initPos = script.GetParamWithFlagConvert(line, script.Pos++);
					int startPos = script.GetParamWithFlagConvert(line, script.Pos++);
					// Cancel is allowed unless the first operand is -1 or 25.
					_canCancel = -1 != initPos && initPos != 25;
					// The start option is 1-based in the script. Example: 3 opens the cursor on
					// index 2; 0 or less opens on index 0.
					_branchInitPos = 0 < startPos ? startPos - 1 : 0;
					_branchUsables = null;
					break;

				case Constant.Get:
					// Returns the pick plus one, so a cancel (-1) gives 0 and the first option
					// gives 1.
					cur = _selectedNo + 1;
					break;

				case Constant.Shop:
					_isBranch = true;

					// 持ち物が無ければ売るは選択できない
					_canCancel = true;//兼用してるので、true固定


					// Option 0 is usable only if the Target holds items, option 1 only if the
					// Attacker does.
					_branchUsables = new bool[2] {0 < Target.Status.ItemNum, 0 < Attacker.Status.ItemNum};

					break;
			}

			line.State = Sentence.EState.Finish;
			return cur;
		}

		/// <summary>
		/// Character and map-object commands: create, place, move, delete, turn, fade and animate
		/// them, or open a shop.
		/// </summary>
		private int CharaFunction(ScriptData script, Sentence line)
		{
			Constant type = (Constant)script.GetParam(line, script.Pos++);
			// Every sub-command except Shop starts with a target reference.
			if(type != Constant.Shop)
			{
				iMapObject target = GetTarget(script, line);
				switch(type)
				{
					case Constant.Set:
						if(target == null)
						{
							// A null target means GetTarget rewound Pos by two, so the kind and id
							// are read again here to create the object. Example: Npc 5 builds NPC
							// 5 from the NPC database and adds it to the characters.
							Constant constant = (Constant)script.GetParam(line, script.Pos++);
							int id = script.GetParam(line, script.Pos++);
							switch(constant)
							{
								case Constant.Npc:
									Data.NPCharacter npcdata = NpcDB.GetData(id);
									NPCharacter npc = new NPCharacter((NPCharacterID)id, npcdata, GameMain.I.Database.CharacterDB.GetData((int)npcdata.Character));
									CharaManager.Add(npc);
									target = npc;
									break;

								case Constant.Object:
									MapObjectData data = MapObjDB.GetData(id);
									EventObject objectEvent = new EventObject((MapObjectID)id, data, Map);
									this.MapObjectManager.Add(objectEvent);
									target = objectEvent;
									break;

								case Constant.Image:
									IconSymbolCut imageSymbol = (IconSymbolCut)script.GetParam(line, script.Pos++);
									int z = script.GetParamWithFlagConvert(line, script.Pos++);
									EventObject objectImage = new EventObject(id, imageSymbol, z, Map);
									this.MapObjectManager.Add(objectImage);
									target = objectImage;
									break;
							}
						}

						TilePos pos = new TilePos();
						// The position is either two numbers or a constant: Target uses the
						// Target's position, any other constant uses TilePos.Zero.
						if(line.GetType(script.Pos) != Semantics.Constant)
						{
							pos.x = (short)script.GetParamWithFlagConvert(line, script.Pos++);
							pos.y = (short)script.GetParamWithFlagConvert(line, script.Pos++);
						}
						else
						{
							Constant constant = (Constant)script.GetParam(line, script.Pos++);
							if(constant == Constant.Target)
								pos = Target.Pos;
							else
								pos = TilePos.Zero;
						}

						// The facing is read last; ToDirection turns anything other than Up, Left,
						// Right or Down into -1.
						Direction dir = ToDirection(script.GetParamWithFlagConvert(line, script.Pos++));
						target.SetPosition(pos);
						target.SetDirection(dir);

						line.State = Sentence.EState.Finish;
						break;

					case Constant.Move:
						TilePos toPos = new TilePos();
						if(line.GetType(script.Pos) != Semantics.Constant)
						{
							toPos.x = (short)script.GetParamWithFlagConvert(line, script.Pos++);
							toPos.y = (short)script.GetParamWithFlagConvert(line, script.Pos++);
						}
						else
						{
							Constant constant = (Constant)script.GetParam(line, script.Pos++);
							int distance = script.GetParamWithFlagConvert(line, script.Pos++);
							// Relative moves go distance tiles from the target's position; Forward
							// and Backward use the step CharacterBase.ArrowPos gives for its
							// current facing.
							if(target == null)
								toPos = new TilePos();
							else if(constant == Constant.Up)
								toPos = target.Pos - TilePos.Y1 * distance;
							else if(constant == Constant.Down)
								toPos = target.Pos + TilePos.Y1 * distance;
							else if(constant == Constant.Left)
								toPos = target.Pos - TilePos.X1 * distance;
							else if(constant == Constant.Right)
								toPos = target.Pos + TilePos.X1 * distance;
							else if(constant == Constant.Forward)
								toPos = target.Pos + ((CharacterBase.ArrowPos(target.Pos, target.Dir, Arrow.Forward) - target.Pos) * distance);
							else if(constant == Constant.Backward)
								toPos = target.Pos + ((CharacterBase.ArrowPos(target.Pos, target.Dir, Arrow.Backward) - target.Pos) * distance);
							else
								toPos = target.Pos;
						}

						// The goal is clamped into the map. Example: x = -2 becomes 0, and x = 25
						// on a 20-tile-wide map becomes 19.
						if(toPos.x < 0)
							toPos.x = 0;
						if(toPos.y < 0)
							toPos.y = 0;
						if(Map.Width <= toPos.x)
							toPos.x = (short)(Map.Width - 1);
						if(Map.Height <= toPos.y)
							toPos.y = (short)(Map.Height - 1);

						Constant speedType = (Constant)script.GetParam(line, script.Pos++);
						// Named speeds are 0.5, 0.125 and 0.25 seconds; any other value is read as
						// milliseconds, so 300 gives 0.3.
						float speed = speedType == Constant.Slow ? 500 / 1000f : speedType == Constant.High ? 125 / 1000f : speedType == Constant.Default ? 250 / 1000f : (int)speedType / 1000f;
						if(Skip(line)) speed = 0;

						if(target != null)
							target.Move(toPos, speed);
						line.State = Sentence.EState.Finish;
						break;

					case Constant.Del:
						if(target != null)
						{
							// The target is removed from both managers; the as casts give null for
							// the manager whose kind it is not.
							CharaManager.Remove(target as CharacterBase);
							this.MapObjectManager.Remove(target as MapObjectBase);
						}

						line.State = Sentence.EState.Finish;
						break;

					case Constant.Direction:
						int dirNo = script.GetParamWithFlagConvert(line, script.Pos++);
						if(target != null)
						{
							target.SetDirection(ToDirection(dirNo));
						}

						line.State = Sentence.EState.Finish;
						break;

					case Constant.Image:
						// script.Pos - 2 is the target kind that GetTarget read just before the
						// id; only object, image and trap kinds take a new sprite.
						Constant kind = (Constant)script.GetParam(line, script.Pos - 2);
						IconSymbolCut symbol = (IconSymbolCut)script.GetParam(line, script.Pos++);
						if(target != null)
						{
							switch(kind)
							{
								case Constant.Object:
								case Constant.Image:
								case Constant.Trap:
									if(target is MapObjectBase)
										(target as MapObjectBase).SetSpriteNo(symbol);
									break;
							}
						}

						line.State = Sentence.EState.Finish;
						break;

					case Constant.FadeOut:
					case Constant.FadeIn:
						int ms = script.GetParamWithFlagConvert(line, script.Pos++);
						line.State = Sentence.EState.Wait;
						// FadeOut eases alpha from 1 to 0 and FadeIn from 0 to 1 over ms
						// milliseconds.
						rEasing ease = new rEasing(EasingType.Cosin);
						if(type == Constant.FadeOut)
							ease.Set(ms / 1000f, 1, 0);
						else
							ease.Set(ms / 1000f, 0, 1);

						line.WaitFunc = (sp, ln) =>
						{
							ease.Add(sp.DeltaTime);
							// Alpha is applied only to characters, but the wait still runs for its
							// full time with any target.
							if(target is CharacterBase)
								(target as CharacterBase).Alpha = ease.Current;

							return !ease.IsEnd;
						};

						break;

					case Constant.Play:
						AnimationID animeID = (AnimationID)script.GetParamWithFlagConvert(line, script.Pos++);
						Direction animeDir = ToDirection(script.GetParamWithFlagConvert(line, script.Pos++));
						if(Floor == null || !Floor.BattlePanel.IsOpen)
						{
							if(target != null && target is CharacterBase)
							{
								CharacterBase chara = target as CharacterBase;
								// A negative direction from ToDirection keeps the character's
								// current facing.
								if(animeDir < 0) animeDir = chara.Dir;
								chara.CharacterRenderer.Anime(animeID, animeDir);
							}
						}
						else
						{
							// With the battle panel open, the animation goes to the panel instead;
							// parameter 2 of the line is read directly, not at Pos, to choose the
							// attacker side.
							Floor.BattlePanel.PlayAnime(script.GetParam(line, 2) == (int)Constant.Attacker, animeID);
						}

						line.State = Sentence.EState.Finish;
						break;
				}
			}
			else//購買データ
			{
				switch(type)
				{
					case Constant.Shop:
						// Buy or Sell opens a ShopMenu between Target and the first player; any
						// other value closes the message window and finishes.
						Constant shopType = (Constant)script.GetParam(line, script.Pos++);
						ShopMenu menu = null;
						if(shopType == Constant.Buy)
							menu = new ShopMenu(Target, CharaManager.Players[0], true);
						else if(shopType == Constant.Sell)
							menu = new ShopMenu(Target, CharaManager.Players[0], false);
						GameMain.I.MessageWindow.Close();
						line.State = Sentence.EState.Finish;
						if(menu != null)
						{
							menu.Create();
							menu.Open(true);
							line.State = Sentence.EState.Wait;
							// The wait ends when the shop closes, and the menu is disposed on that
							// same call.
							line.WaitFunc = (sp, ln) =>
							{
								bool isOpen = menu.IsOpen;
								if(!isOpen)
									menu.Dispose();

								return isOpen;
							};
						}

						break;
				}
			}

			return 0;
		}

		/// <summary>
		/// Town facilities: open the warehouse or the cooking menu, or report the current meal
		/// effect.
		/// </summary>
		private int TownFunction(ScriptData script, Sentence line)
		{
			Constant type = (Constant)script.GetParam(line, script.Pos++);
			switch(type)
			{
				case Constant.Warehouse:
					WarehouseMenu warehouse;
					warehouse = new WarehouseMenu(CharaManager.Players[0]);
					GameMain.I.MessageWindow.Close();
					line.State = Sentence.EState.Finish;
					if(warehouse != null)
					{
						warehouse.Create();
						warehouse.Open();
						warehouse.IsVisible = true;
						line.State = Sentence.EState.Wait;
						// Each call updates the warehouse; on closing it is hidden and disposed,
						// and the virtual pad is reenabled.
						line.WaitFunc = (sp, ln) =>
						{
							warehouse.Update(sp.DeltaTime);
							bool isOpen = warehouse.IsOpen;
							if(!isOpen)
							{
								warehouse.IsVisible = false;
								warehouse.Dispose();
								GameMain.I.VirtualPad.Use();
							}

							return isOpen;
						};
					}

					break;

				case Constant.Cook:
					CookMenu cook;
					cook = new CookMenu(CharaManager.Players[0]);
					GameMain.I.MessageWindow.Close();
					line.State = Sentence.EState.Finish;
					if(cook != null)
					{
						line.State = Sentence.EState.Wait;
						line.WaitFunc = (sp, ln) =>
						{
							// The cooking menu waits for IsReady before it is created and opened;
							// the wait then swaps in a second closure that runs the open menu
							// until it closes.
							if(!cook.IsReady) return true;
							cook.IsVisible = true;
							cook.Create();
							cook.Open();
							ln.WaitFunc = (sp2, ln2) =>
							{
								cook.Update(sp2.DeltaTime);
								bool isOpen = cook.IsOpen;
								if(!isOpen)
								{
									cook.IsVisible = false;
									cook.Dispose();
									GameMain.I.VirtualPad.Use();
								}

								return isOpen;
							};
							return true;
						};
					}
					break;

				case Constant.Eat:
					// Returns the meal effect type plus one, so 0 means there is no
					// PlayerCharacter to ask.
					if(CharaManager.Players[0] is PlayerCharacter)
						return (int)(CharaManager.Players[0] as PlayerCharacter).PlayerData.CookEffect.Type + 1;

					break;
			}

			return 0;
		}

		/// <summary>
		/// Shows text either as paged message text or, while a choice is armed, as the options of a
		/// choice menu.
		/// </summary>
		private int TextFunction(ScriptData script, Sentence line)
		{
			// Under skip no text is shown, and any armed choice stays armed.
			if(Skip(line)) return 0;

			string str = _manager.Loader.GetResourceString(script, line, ref script.Pos);

			// 普通のメッセージ入力。
			if(!_isBranch)
			{
				// 改行可能数を超えているならページごとに分割
				string[] msgLines = str.Split('\n');
				// Lines are grouped three per page. Example: seven lines give pages of 3, 3 and 1.
				for(int i = 0; i < msgLines.Length; i += 3)
				{
					StringBuilder text = new StringBuilder(msgLines[i]);
					for(int j = 1; j < 3 && i + j < msgLines.Length; j++)
					{
						text.Append('\n');
						text.Append(msgLines[i + j]);
					}
					// Each page is queued with PostPageWait after the window is opened and
					// cleared.
					_manager.MessageWindow.Open(true);
					_manager.MessageWindow.Clear();
					_manager.MessageWindow.AddMessage(text.ToString(), MessageWindow.SetType.PostPageWait);
				}

				line.State = Sentence.EState.Wait;

				// WaitUpdateにWindowEventWaitをブチ込む
				line.WaitFunc = (sc, ln) =>
				{
					return GameMain.I.MessageWindow.IsBusy;
				};
			}
			else
			{
				BranchMenu branch = new BranchMenu(str);
				// The menu opens on _branchInitPos and honours the cancel permission set by sel.
				branch.Open(_branchInitPos, true, _canCancel);

				if(_branchUsables != null)
				{
					// Each flag applies to the option with the same index.
					for(int i = 0; i < _branchUsables.Length; i++)
					{
						branch.SetUsable(i, _branchUsables[i]);
					}
				}

				line.State = Sentence.EState.Wait;

				line.WaitFunc = (sn, ln) =>
				{
					// While the menu is open with nothing picked, the wait continues; a pick or a
					// cancel ends it.
					if(branch.IsOpen && !branch.IsSelected)
					{
						return true;
					}
					else
					{
						if(branch.IsSelected)
						{
							_selectedNo = branch.SelectNo;
						}
						else
						{
							_selectedNo = -1;
						}

						// The result is kept for sel Get and as the cursor start of the next menu;
						// a cancel stores -1 in both.
						_branchInitPos = _selectedNo;

						branch.Dispose();

						// Disarms the choice so the next txt command is plain message text again.
						_isBranch = false;
					}

					return false;
				};
			}

			return 0;
		}

		/// <summary>
		/// Dungeon-side commands: open or close the battle panel, change floors, and report the
		/// battle result or the player's satiety.
		/// </summary>
		private int DungeonFunction(ScriptData script, Sentence line)
		{
			int cur = 0;
			Constant type = (Constant)script.GetParam(line, script.Pos++);
			switch(type)
			{
				case Constant.BattlePanel:
					Constant open = (Constant)script.GetParam(line, script.Pos++);
					if(open == Constant.Close)
						Floor.BattlePanel.Close();
					else
						Floor.BattlePanel.Open(Attacker, Target, IsSwordAttack);
					line.State = Sentence.EState.Finish;
					break;

				case Constant.Down:
					Floor.NextFloor();
					line.State = Sentence.EState.Finish;
					break;

				case Constant.Up:
					Floor.PrevFloor();
					line.State = Sentence.EState.Finish;
					break;

				case Constant.Result:
					// The manager's Success flag is reported as 1 or 0.
					cur = Success ? 1 : 0;
					line.State = Sentence.EState.Finish;
					break;

				case Constant.Satiety:
					// Satiety is taken from the first player of the floor's character manager.
					cur = Floor.CharaManager.Players[0].Status.Satiety;
					line.State = Sentence.EState.Finish;
					break;

				case Constant.Attacker:
					line.State = Sentence.EState.Finish;
					break;
			}

			return cur;
		}

		/// <summary>
		/// Finds an object by kind and id: players and NPCs among the characters, objects, images
		/// and traps among the map objects; any other kind gives null.
		/// </summary>
		private iMapObject GetTarget(Constant targetType, int id)
		{
			iMapObject obj = null;
			switch(targetType)
			{
				case Constant.Player:
					obj = CharaManager.Find(ObjectType.Player, id);
					break;

				case Constant.Npc:
					obj = CharaManager.Find(ObjectType.Npc, id);
					break;

				case Constant.Object:
					obj = this.MapObjectManager.Find(ObjectType.Object, id);
					break;

				case Constant.Image:
					obj = this.MapObjectManager.Find(ObjectType.Image, id);
					break;

				case Constant.Trap:
					obj = this.MapObjectManager.Find(ObjectType.Trap, id);
					break;
			}

			return obj;
		}

		/// <summary>
		/// Reads a target reference from the script. Attacker and Target take no id; Forward uses
		/// the Target, else the character ahead of the Attacker, else a placeholder object on the
		/// tile ahead.
		/// </summary>
		private iMapObject GetTarget(ScriptData script, Sentence line)
		{
			Constant type = (Constant)script.GetParam(line, script.Pos++);
			if(type == Constant.Attacker) return Attacker;
			if(type == Constant.Target) return Target;

			// Focalsを未ロード時に使用した場合、喋っている本人が範囲外判定になるのでとりあえず専用指定
			if(type == Constant.Forward)
			{
				if(Target != null)
					return Target;

				TilePos pos;
				CharacterBase chara = Attacker.GetForwardCharacter(out pos);
				if(chara != null) return chara;
				else return new MapObjectDammy(Map){Pos = pos, Name = "dammy"};
			}

			int id = script.GetParamWithFlagConvert(line, script.Pos++);
			iMapObject target = GetTarget(type, id);
			// When nothing matches, Pos goes back over the kind and id so the caller can read them
			// again, as CharaFunction Set does to create the object.
			if(target == null) script.Pos -= 2;
			return target;
		}

		/// <summary>
		/// Maps a direction constant from the script to a Direction; any other value gives -1,
		/// which callers treat as no direction.
		/// </summary>
		private Direction ToDirection(int dir)
		{
			switch((Constant)dir)
			{
				case Constant.Up: return Direction.Up;
				case Constant.Left: return Direction.Left;
				case Constant.Right: return Direction.Right;
				case Constant.Down: return Direction.Down;
				default: return (Direction)(-1);
			}
		}

		#region アクセサ
		/// <summary>
		/// These accessors read the manager on every use, so they always reflect its current map,
		/// characters and combat context.
		/// </summary>
		private TownManager TownManager { get { return _manager.TownManager; } }
		private rCamera Camera { get { return _manager.Camera; } }
		private CharacterManager<CharacterBase> CharaManager { get { return _manager.CharaManager; } }
		private MapObjectManager MapObjectManager { get { return _manager.MapObjectManager; } }
		private MapData Map { get { return _manager.Map; } }
		private rDatabase<Data.NPCharacter> NpcDB { get { return _manager.NpcDB; } }
		private rDatabase<MapObjectData> MapObjDB { get { return _manager.MapObjectDB; } }
		public FloorManager Floor { get { return _manager.Floor; } }
		public CharacterBase Attacker { get { return _manager.Attacker; } }
		public CharacterBase Target { get { return _manager.Target; } }
		public bool IsSwordAttack { get { return _manager.IsSwordAttack; } }
		public bool Success { get { return _manager.Success; } }
		public bool IsFast { get { return _manager.IsFast; } }

		/// <summary>
		/// While the manager is skipping, marks the sentence Finish and returns true; callers
		/// either stop at once or use it to zero a duration before setting their own wait.
		/// </summary>
		private bool Skip(Sentence line)
		{
			if(_manager.IsSkip)
			{
				line.State = Sentence.EState.Finish;
				return true;
			}

			return false;
		}
		#endregion
	}
}

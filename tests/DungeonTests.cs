using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alvanix.rLib;
using JaldaVel.Data;
using Xunit;

namespace JaldaVel.Tests
{
	[Collection("game")]
	public class DungeonTests
	{
		// New game, then Elias (up from the pub's start) and "Go": Dungeon_001 floor 1 is playable from ~frame 830.
		static readonly string[] Enter = { "20 press Circle 2", "60 press Circle 2", "80 touch 480 272 2", "120 press Circle 2",
			"300 press Circle 2", "400 press Circle 2", "500 press Up 2", "560 press Circle 2", "660 press Circle 2", "760 press Circle 2" };
		// Continue from the title: a suspended run goes on in the dungeon, playable from ~frame 232.
		static readonly string[] Continue = { "20 press Circle 2", "60 press Circle 2", "120 press Circle 2", "200 press Circle 2" };

		/// <summary>Opens Dungeon_001 in this process through DungeonScene, as Continue does, on the floor and seed of the dungeon save.</summary>
		static DungeonScene Open(int seed, int floor)
		{
			GameMain game = InProcessGame.Start();
			game.GameData.Dungeon.RandomSeed = seed;
			game.GameData.Dungeon.FloorNumber = floor;
			game.GameData.Dungeon.IsFloorTransition = false;
			game.GameData.Dungeon.ClearActionList();
			var scene = new DungeonScene();
			scene.Load(new DungeonScene.InitData { isLoad = true, dungeon = DungeonID.Dungeon_001 });
			for (int i = 0; i < 600 && DungeonManager.I.Player == null; i++)
			{
				rSimpleTask.WaitIdle();
				scene.Update(1 / 60f);
			}
			Assert.NotNull(DungeonManager.I.Player);
			return scene;
		}

		static void Close(DungeonScene scene)
		{
			scene.Update(1 / 60f);	// the manager ends the (empty) replay: scripts run again
			scene.Unload();
			GameMain.I.GameData.Format();
		}

		[Fact]
		public void FloorsAreConnectedAndEverythingStandsOnLand()
		{
			DungeonScene scene = Open(1, 0);
			try
			{
				FloorManager floor = GameMain.I.ScriptManager.Floor;
				for (int seed = 1; seed <= 30; seed++)
				{
					GameMain.I.GameData.Dungeon.RandomSeed = seed;
					GameMain.I.GameData.Dungeon.FloorNumber = seed % 6;
					Assert.True(DungeonManager.I.LoadBreakData(false));
					DungeonMapData map = floor.Map;
					var land = new HashSet<TilePos>();
					for (int x = 0; x < map.Width; x++)
						for (int y = 0; y < map.Height; y++)
							if (map.IsLand(new TilePos(x, y))) land.Add(new TilePos(x, y));
					// every land tile is reached from the player's by side steps
					var seen = new HashSet<TilePos> { DungeonManager.I.Player.Pos };
					var open = new Queue<TilePos>(seen);
					while (open.Count > 0)
					{
						TilePos p = open.Dequeue();
						foreach (TilePos q in new[] { new TilePos(p.x + 1, p.y), new TilePos(p.x - 1, p.y), new TilePos(p.x, p.y + 1), new TilePos(p.x, p.y - 1) })
							if (land.Contains(q) && seen.Add(q)) open.Enqueue(q);
					}
					Assert.Equal(land.Count, seen.Count);
					Assert.True(map.RoomNum >= 1);
					var charas = floor.CharaManager.GetEnumerable().ToList();
					var objects = floor.MapObjectManager.GetEnumerable().ToList();
					Assert.All(charas.Select(c => c.Pos).Concat(objects.Select(o => o.Pos)), p => Assert.Contains(p, land));
					Assert.Equal(charas.Count, charas.Select(c => c.Pos).Distinct().Count());
					Assert.Equal(objects.Count, objects.Select(o => o.Pos).Distinct().Count());
					Assert.Single(objects, o => o.Type == ObjectType.Event);	// the stairs
					Assert.Contains(charas, c => c.Team == Team.Enemy);
					Assert.InRange(objects.Count(o => o.Type == ObjectType.Item), 5, 22);
					Assert.Equal(seed % 6 >= 3, objects.Any(o => o.Type == ObjectType.Trap));	// traps from the fourth floor
					if (seed % 6 == 3) Assert.True(charas.Count(c => c.Status.IsSleep) >= 9);	// its monster house (100%)
					Assert.Equal(seed % 6 == 4, charas.Any(c => c.Team == Team.Neutral));	// the chapman on the fifth floor
				}
				// a grid one area wide or high: a merged middle or large room needs its partner area
				foreach (int[] div in new[] { new[] { 1, 3 }, new[] { 3, 1 } })
					foreach (bool large in new[] { false, true })
						for (int seed = 1; seed <= 10; seed++)
						{
							GameMain.I.Random.Reset(seed);
							Assert.True(new FloorGenerator().Generate(new FloorData { WidthMin = 40, WidthMax = 40, HeightMin = 30, HeightMax = 30,
								DivRowMin = (byte)div[0], DivRowMax = (byte)div[0], DivColumnMin = (byte)div[1], DivColumnMax = (byte)div[1],
								MiddleRoom = (ushort)(large ? 0 : 100), LargeRoom = 100 }));
						}
			}
			finally
			{
				Close(scene);
			}
		}

		/// <summary>
		/// Suspends the run of a save folder on the given floor and seed, then continues it from the title: from frame 300,
		/// "fights" rounds of auto-turn (a Cross tap) and attack, then side steps to the stairs on the floor that seed
		/// gives (found on the same floor built in this process); the program quits at the end.
		/// </summary>
		static void PlayFloor(string docs, int seed, int floor, int fights)
		{
			Assert.True(InProcessGame.LoadSave(docs));
			GameData data = GameMain.I.GameData;
			data.Dungeon.RandomSeed = seed;
			data.Dungeon.FloorNumber = floor;
			data.User.IsDungeonBreak = true;	// as a suspend leaves it
			Assert.True(InProcessGame.WriteSave(docs, true));
			var input = new List<string>(Continue);
			int f = 300;
			for (int i = 0; i < fights; i++, f += 50)
			{
				input.Add(f + " press Cross 2");
				input.Add(f + 10 + " press Circle 2");
			}
			DungeonScene scene = Open(seed, floor);
			try
			{
				FloorManager fm = GameMain.I.ScriptManager.Floor;
				TilePos stairs = fm.MapObjectManager.GetEnumerable(ObjectType.Event).Single().Pos;
				var from = new Dictionary<TilePos, TilePos>();
				var open = new Queue<TilePos>();
				open.Enqueue(DungeonManager.I.Player.Pos);
				from[DungeonManager.I.Player.Pos] = DungeonManager.I.Player.Pos;
				string[] names = { "Right", "Left", "Down", "Up" };
				int[,] steps = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };
				while (!from.ContainsKey(stairs))
				{
					TilePos p = open.Dequeue();
					for (int k = 0; k < 4; k++)
					{
						TilePos q = new TilePos(p.x + steps[k, 0], p.y + steps[k, 1]);
						if (fm.Map.IsLand(q) && !from.ContainsKey(q) && fm.CharaManager.GetObjectAtPos(q) == null
							&& fm.MapObjectManager.GetObjectAtPos(q, ObjectType.Trap) == null)
						{
							from[q] = p;
							open.Enqueue(q);
						}
					}
				}
				var moves = new List<string>();
				for (TilePos p = stairs; p != from[p]; p = from[p])
				{
					TilePos d = new TilePos(p.x - from[p].x, p.y - from[p].y);
					moves.Insert(0, names[Enumerable.Range(0, 4).First(k => steps[k, 0] == d.x && steps[k, 1] == d.y)]);
				}
				foreach (string m in moves)
				{
					input.Add(f + " press " + m + " 2");
					f += 40;
				}
			}
			finally
			{
				Close(scene);
			}
			input.Add(f + 300 + " quit");
			Assert.Equal(0, GameProcess.Run(docs, input.ToArray()));
			Assert.True(InProcessGame.LoadSave(docs));
		}

		[Fact]
		public void RunFromTheStartKillsGoesDownAndClearsTheDungeon()
		{
			string docs = GameProcess.NewDocuments();
			Assert.Equal(0, GameProcess.Run(docs, Enter.Concat(new[] { "900 quit" }).ToArray()));
			Assert.True(InProcessGame.LoadSave(docs));
			GameData data = GameMain.I.GameData;
			Assert.True(data.User.IsDungeonPlaying);
			Assert.Equal(0, data.Dungeon.FloorNumber);

			// the first floor: an enemy or two come and fall (exp), then the stairs lead to the second floor
			PlayFloor(docs, 1, 0, 12);
			data = GameMain.I.GameData;
			Assert.True(data.Player.Exp > 0);
			Assert.Equal(1, data.Dungeon.FloorNumber);
			Assert.Equal(1, data.User.DungeonPlayInfoList[0].DeepestFloor);

			// the last floor (FloorMax 6): its stairs clear the dungeon, back to town with the items kept
			int items = data.Player.Items.Count;
			Assert.True(items > 0);	// picked up on the way
			PlayFloor(docs, 1, 5, 0);
			data = GameMain.I.GameData;
			Assert.Equal(items, data.Player.Items.Count);
			Assert.False(data.User.IsDungeonPlaying);
			Assert.Equal(PlaceID.TownMain, data.User.Place);
			Assert.Equal(1, data.User.DungeonPlayInfoList[0].DeepestFloor);
		}

		[Fact]
		public void TurnsGoByActionPointsThenPriorityAndDistance()
		{
			DungeonScene scene = Open(1, 4);	// the fifth floor: enemies and the chapman
			try
			{
				var cm = GameMain.I.ScriptManager.Floor.CharaManager;
				TilePos hero = DungeonManager.I.Player.Pos;
				cm.Sort();
				var order = cm.GetEnumerable().ToList();
				Assert.Same(DungeonManager.I.Player, order[0]);
				Assert.Equal(Team.Neutral, order.Last().Team);
				var steps = order.Where(c => c.Team == Team.Enemy).Select(c => (c.Pos - hero).GetStepNum()).ToList();
				Assert.True(steps.Count > 1);
				Assert.Equal(steps.OrderBy(n => n), steps);

				EnemyCharacter enemy = order.OfType<EnemyCharacter>().First();
				Func<int> actions = () => { enemy.StartTurn(); int n = 0; while (enemy.CanActionOnTheTurn) n++; enemy.FinishTurn(); return n; };
				enemy.ResetTurn();
				Assert.Equal(1, actions());
				enemy.Status.SetCondition(ConditionFactory.Create(ConditionType.Fast, enemy, null));
				Assert.Equal(2, actions());
				enemy.Status.SetCondition(ConditionFactory.Create(ConditionType.Slow, enemy, null));	// replaces Fast
				Assert.Equal(0, actions());
				Assert.Equal(1, actions());

				// a disguised enemy (as the player's hallucination draws it) takes its disguise along when it moves
				var disguise = new FieldCharacterRenderer(enemy, GameMain.I.Database.CharacterDB.GetData(0));
				enemy.Mimic(disguise);
				float x = enemy.RenderPos.x;
				Assert.True(enemy.Move(new TilePos(1, 0)));
				while (enemy.IsMove) enemy.Update(1 / 60f);
				Assert.NotEqual(x, enemy.RenderPos.x);
				var shadow = (rSprite)typeof(CharacterRenderer).GetField("_shadow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(disguise);
				Assert.Equal(enemy.RenderPos.x, shadow.Matrix.M41);
			}
			finally
			{
				Close(scene);
			}
		}

		[Fact]
		public void MeleeHitsSevenTimesInEightForTheFormulaDamage()
		{
			GameMain game = InProcessGame.Start();
			game.Random.Reset(5);
			var sword = new HashSet<int>();
			var guarded = new HashSet<int>();
			var weak = new HashSet<int>();
			var enemy = new HashSet<int>();
			for (int i = 0; i < 3000; i++)
			{
				sword.Add(DungeonExpression.PlayerAttack(16, 4, 8, 0));		// 16 + 16 * (4 + 8 - 8) / 16 = 20
				guarded.Add(DungeonExpression.PlayerAttack(16, 4, 8, 16));	// 20 * (15/16)^16 = 7.1
				weak.Add(DungeonExpression.PlayerAttack(16, 0, 0, 0));		// strength 0: 8
				enemy.Add(DungeonExpression.EnemyAttack(10, 0));
			}
			// each times 112..143 / 128
			Assert.Equal(new[] { 17, 22 }, new[] { sword.Min(), sword.Max() });
			Assert.Equal(new[] { 6, 7 }, new[] { guarded.Min(), guarded.Max() });
			Assert.Equal(new[] { 7, 8 }, new[] { weak.Min(), weak.Max() });
			Assert.Equal(new[] { 8, 11 }, new[] { enemy.Min(), enemy.Max() });

			DungeonScene scene = Open(1, 0);
			try
			{
				DungeonPlayerCharacter hero = DungeonManager.I.Player;
				EnemyCharacter target = GameMain.I.ScriptManager.Floor.CharaManager.GetEnumerable().OfType<EnemyCharacter>().First();
				target.Status.MaxHp = target.Status.Hp = 30000;
				int hits = 0;
				var info = new AttackInformation();
				for (int i = 0; i < 2000; i++)
				{
					// as the player's attack does: a check-only pass rolls the hit, the real pass applies it
					info.IsCheckOnly = true;
					info.Initialize(hero, target, 4);
					hero.Attack(info, null, null);
					bool hit = info.CheckHit;
					info.IsCheckOnly = false;
					info.Initialize(hero, target, 4);
					int hp = target.Status.Hp;
					hero.Attack(info, null, null);
					Assert.Equal(hit ? hp - 4 : hp, target.Status.Hp);
					hits += hit ? 1 : 0;
				}
				Assert.InRange(hits, 1680, 1820);
			}
			finally
			{
				Close(scene);
			}
		}
	}
}

using System.Linq;
using JaldaVel.Data;
using Xunit;

namespace JaldaVel.Tests
{
	[Collection("game")]
	public class DeathSuspendTests
	{
		// New game; the chest in TownHouse1 (two poisons at bag rows 0-1, the insured sword at row 2, then
		// the item kit); back to the pub, Elias, "Go": Dungeon_001 floor 1 is playable from ~frame 1450.
		// Circle in town is three one-frame presses: the town reads the pad every third frame.
		static readonly string[] ToTheDungeon = { "20 press Circle 3", "60 press Circle 3", "80 touch 480 272 2",
			"120 press Circle 3", "230 press Circle 3", "260 press Circle 3", "290 press Circle 3", "330 press Down 3",
			"380 press Down 3", "500 press Right 3", "520 press Right 3", "540 press Right 3", "560 press Right 3",
			"580 press Right 3", "600 press Right 3", "620 press Down 3", "760 press Up,Cross 3", "790 press Circle 1",
			"792 press Circle 1", "794 press Circle 1", "820 press Down 3", "960 press Left 3", "980 press Left 3",
			"1000 press Left 3", "1020 press Left 3", "1040 press Left 3", "1060 press Left 3", "1080 press Down 3",
			"1220 press Up 3", "1250 press Circle 1", "1252 press Circle 1", "1254 press Circle 1", "1320 press Circle 3",
			"1380 press Circle 3", "1440 press Circle 3" };
		// From the title: Continue, Yes.
		static readonly string[] Continue = { "20 press Circle 3", "60 press Circle 3", "80 touch 480 272 2",
			"120 press Circle 3", "250 press Circle 3" };
		// In the dungeon from frame f: Menu, Break (the sixth row), Save (Down: Retire).
		static string[] Break(int f, bool retire) => new[] { f + " press Triangle 3", f + 40 + " press Down 3",
			f + 70 + " press Down 3", f + 100 + " press Down 3", f + 130 + " press Down 3", f + 160 + " press Down 3",
			f + 200 + " press Circle 3", retire ? f + 240 + " press Down 3" : "", f + 280 + " press Circle 3" };

		static int Run(string docs, params string[][] parts) => GameProcess.Run(docs, parts.SelectMany(p => p).Where(l => l != "").ToArray());

		// Into the dungeon from the start and quit there; the save then holds a known floor 1, suspended (seed 28: the
		// enemies 17 steps away), so that Continue resumes there, playable from ~frame 400, the same every run.
		static void EnterKnownFloor(string docs)
		{
			Assert.Equal(0, Run(docs, ToTheDungeon, new[] { "1600 quit" }));
			Assert.True(InProcessGame.LoadSave(docs));
			GameData g = GameMain.I.GameData;
			(g.Dungeon.RandomSeed, g.Dungeon.FloorNumber, g.User.IsDungeonBreak) = (28, 0, true);
			Assert.True(InProcessGame.WriteSave(docs, true));
		}

		static void AssertRunLost(GameData g)
		{
			Assert.False(g.User.IsDungeonPlaying);
			Assert.Equal(PlaceID.TownMain, g.User.Place);
			IItem kept = Assert.Single(g.Player.Items);
			Assert.Equal((ItemType.Sword, 2), (kept.Type, kept.ID));
			Assert.Equal(GameMain.I.Database.HeroDB.GetData(0).Hp, g.Player.MaxHP);
			Assert.Equal(g.Player.MaxHP, g.Player.HP);
		}

		[Fact]
		public void DeathRevivesForThirtyJewelsOnlyThenTheRunIsLost()
		{
			string docs = GameProcess.NewDocuments();
			EnterKnownFloor(docs);
			string[] drinkRow0 = { "400 press Triangle 3", "440 press Circle 3", "480 press Circle 3", "520 press Circle 3" };
			Assert.Equal(0, Run(docs, Continue, drinkRow0,
				// dead: Yes, 50 jewels pay; the second poison, dead again: Yes, 20 are too few: the add-on menu,
				// closed; asked again: No
				new[] { "650 press Circle 3", "690 press Down 3", "730 press Circle 3", "800 press Triangle 3",
					"840 press Circle 3", "880 press Circle 3", "920 press Circle 3", "1050 press Circle 3",
					"1090 press Down 3", "1130 press Circle 3", "1170 press Down 3", "1210 press Circle 3",
					"1270 press Cross 3", "1350 press Up 3", "1390 press Circle 3", "2100 quit" }));
			Assert.True(InProcessGame.LoadSave(docs));
			Assert.Equal(20, GameMain.I.GameData.User.Jewel);
			AssertRunLost(GameMain.I.GameData);
		}

		[Fact]
		public void RetireLosesTheRunWithoutTheReviveOffer()
		{
			string docs = GameProcess.NewDocuments();
			EnterKnownFloor(docs);
			Assert.Equal(0, Run(docs, Continue, Break(400, true),
				new[] { "780 press Up 3", "820 press Circle 3", "920 press Circle 3", "1800 quit" }));
			Assert.True(InProcessGame.LoadSave(docs));
			Assert.Equal(50, GameMain.I.GameData.User.Jewel);
			AssertRunLost(GameMain.I.GameData);
		}

		[Fact]
		public void SuspendThenResumeReplaysTheFloorAndPlayGoesOn()
		{
			string docs = GameProcess.NewDocuments();
			EnterKnownFloor(docs);
			// equip the insured sword (row 2), drink the drug of row 6, suspend
			Assert.Equal(0, Run(docs, Continue, new[] { "400 press Triangle 3", "440 press Circle 3",
				"480 press Down 3", "520 press Down 3", "560 press Circle 3", "600 press Circle 3",
				"660 press Triangle 3", "700 press Circle 3", "730 press Down 3", "750 press Down 3",
				"770 press Down 3", "790 press Down 3", "810 press Down 3", "830 press Down 3",
				"860 press Circle 3", "900 press Circle 3" }, Break(1000, false), new[] { "1440 press Circle 3", "1900 quit" }));
			Assert.True(InProcessGame.LoadSave(docs));
			GameData g = GameMain.I.GameData;
			Assert.True(g.User.IsDungeonPlaying && g.User.IsDungeonBreak);
			var first = g.Dungeon.GetActionList().ToList();
			Assert.Equal(new[] { DungeonData.ActionType.Equip, DungeonData.ActionType.Turn, DungeonData.ActionType.Use },
				first.Select(a => a.type));
			int seed = g.Dungeon.RandomSeed;

			// Continue: the replay puts the sword on again, so the item menu now offers to take it off
			Assert.Equal(0, Run(docs, Continue, new[] { "400 press Triangle 3", "440 press Circle 3",
				"480 press Down 3", "520 press Down 3", "560 press Circle 3", "600 press Circle 3" },
				Break(660, false), new[] { "1100 press Circle 3", "1500 quit" }));
			Assert.True(InProcessGame.LoadSave(docs));
			Assert.True(g.User.IsDungeonBreak);
			Assert.Equal((seed, 0), (g.Dungeon.RandomSeed, g.Dungeon.FloorNumber));
			Assert.Equal(first.Append(new DungeonData.Action(DungeonData.ActionType.EquipOff, 2, -1)), g.Dungeon.GetActionList());
		}

		[Fact]
		public void InterruptedRunRetriesForThirtyJewelsOrIsAbandoned()
		{
			string docs = GameProcess.NewDocuments();
			Assert.Equal(0, Run(docs, ToTheDungeon, new[] { "1600 quit" }));
			Assert.True(InProcessGame.LoadSave(docs));
			Assert.True(GameMain.I.GameData.User.IsDungeonPlaying && !GameMain.I.GameData.User.IsDungeonBreak);
			// the warning, then Yes: retried for 30 of the 50 jewels, closed again without suspending
			string[] retry = { "350 press Circle 3", "450 press Down 3", "490 press Circle 3" };
			Assert.Equal(0, Run(docs, Continue, retry, new[] { "900 quit" }));
			Assert.True(InProcessGame.LoadSave(docs));
			Assert.Equal(20, GameMain.I.GameData.User.Jewel);
			Assert.True(GameMain.I.GameData.User.IsDungeonPlaying);
			// Yes with 20: the add-on menu, closed; asked again: No abandons the run
			Assert.Equal(0, Run(docs, Continue, retry, new[] { "560 press Cross 3", "650 press Up 3", "690 press Circle 3", "1100 quit" }));
			Assert.True(InProcessGame.LoadSave(docs));
			Assert.Equal(20, GameMain.I.GameData.User.Jewel);
			AssertRunLost(GameMain.I.GameData);
		}

		[Fact]
		public void LostRunKeepsInsuredSwordsAndMovesGoldToSavings()
		{
			GameMain game = InProcessGame.Start();
			var player = new PlayerData(game.GameData.Player);
			player.Items.Clear();
			player.Items.AddRange(new[] { ItemFactory.Create(ItemType.Sword, 0), ItemFactory.Create(ItemType.Sword, 2),
				ItemFactory.Create(ItemType.Drug, 0) });
			player.Gold = 120;
			player.Exp = 40;
			player.MaxHP = player.HP = 55;
			int savings = game.GameData.Town.Savings, flag = game.GameData.Scenario.Flags[(int)ScenarioFlagID.GameSavings];
			player.DeathReset(true);
			Assert.Equal(3, player.Items.Count);
			player.Gold = 30;
			player.DeathReset(false);
			Assert.Equal((ItemType.Sword, 2), (player.Items.Single().Type, player.Items.Single().ID));
			Assert.Equal((0, 0, game.Database.HeroDB.GetData(0).Hp), (player.Gold, player.Exp, player.HP));
			Assert.Equal(savings + 150, game.GameData.Town.Savings);
			game.GameData.Town.Savings = savings;
			game.GameData.Scenario.Flags[(int)ScenarioFlagID.GameSavings] = flag;
		}
	}
}

/*
 * Checks that game and dungeon data written to save slot 0 come back when loaded, that a database
 * table is read field by field through its CreateDB, and that a save is refused once the device's
 * UniqueID file changes. Every test works on the one in-process game that InProcessGame.Start sets
 * up. Each test puts back what it changed so the tests that follow see the game as before.
 */
using System.IO;
using Alvanix.rLib;
using Xunit;

namespace JaldaVel.Tests
{
	[Collection("game")]
	public class SaveTests
	{
		[Fact]
		public void GameSaveRoundTripsThroughSlotZero()
		{
			GameMain game = InProcessGame.Start();
			game.GameData.User.Jewel = 37;
			game.GameData.Player.Gold = 1234;
			game.GameData.Scenario.Flags[48] = 5;
			game.GameData.Option.StepMove = true;
			Assert.True(game.SaveGameSaveData(0));

			// Values are cleared after saving, so the asserts below pass only if loading restored
			// them.
			game.GameData.User.Jewel = 0;
			game.GameData.Player.Gold = 0;
			game.GameData.Scenario.Flags[48] = 0;
			game.GameData.Option.StepMove = false;
			Assert.True(game.LoadGameSaveData(0));
			Assert.Equal(37, game.GameData.User.Jewel);
			Assert.Equal(1234, game.GameData.Player.Gold);
			Assert.Equal(5, game.GameData.Scenario.Flags[48]);
			Assert.True(game.GameData.Option.StepMove);
			// Put back, since the next test gets the same GameData.
			game.GameData.Option.StepMove = false;
		}

		[Fact]
		public void DungeonSaveRoundTripsThroughSlotZero()
		{
			GameMain game = InProcessGame.Start();
			DungeonData dungeon = game.GameData.Dungeon;
			var actions = new[] { new DungeonData.Action(DungeonData.ActionType.Move, 2), new DungeonData.Action(DungeonData.ActionType.Throw, 1, -3) };
			dungeon.FloorNumber = 3;
			dungeon.RandomSeed = 12345;
			dungeon.ReviveTimes = 2;
			foreach (var a in actions) dungeon.SetAction(a);
			Assert.True(game.SaveDungeonSaveData(0));

			// Zeroed before loading, so the equality check below can only pass on values read back
			// from the slot.
			dungeon.FloorNumber = dungeon.RandomSeed = dungeon.ReviveTimes = 0;
			dungeon.ClearActionList();
			Assert.True(game.LoadDungeonSaveData(0));
			Assert.Equal(new[] { 3, 12345, 2 }, new[] { dungeon.FloorNumber, dungeon.RandomSeed, dungeon.ReviveTimes });
			// The actions must come back as the two that were recorded, in the same order.
			Assert.Equal(actions, dungeon.GetActionList());
			// Cleared so that later tests on the shared dungeon start with no recorded actions.
			dungeon.ClearActionList();
		}

		[Fact]
		public void TableIsReadThroughItsCreateDB()
		{
			InProcessGame.Start();
			var db = new rDatabase<Data.DungeonData>(Data.DungeonData.CreateDB);
			db.LoadDataSync(rResourceManager.I.Get<rResourceFile>("database/Dungeon.dat", "Dungeon"));
			Data.DungeonData row = db.GetData(0);
			Assert.Equal("Dungeon_001.res", row.DataFile);
			Assert.Equal(Data.PlaceID.TownMain, row.Return);
			Assert.Equal("", row.ScoreboardToken);	// the last field: every read before it kept its place
			rResourceManager.I.Free<rResourceFile>("database/Dungeon.dat", "Dungeon");
		}

		[Fact]
		public void SaveFromAnotherDeviceIsRefused()
		{
			GameMain game = InProcessGame.Start();
			Assert.True(game.SaveGameSaveData(0));
			string id = Path.Combine(InProcessGame.Documents, "UniqueID");
			string mine = File.ReadAllText(id);
			// A fresh GUID makes this device's id differ from the one the save was written with.
			File.WriteAllText(id, System.Guid.NewGuid().ToString("N"));
			try
			{
				Assert.False(game.LoadGameSaveData(0));
				Assert.Null(game.LoadGameSaveDataHeader(0));
			}
			finally
			{
				// Restores the id file and formats the shared GameData, so later saves and loads
				// in this folder work as before.
				File.WriteAllText(id, mine);
				game.GameData.Format();
			}
		}
	}
}

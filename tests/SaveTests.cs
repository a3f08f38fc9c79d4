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
			Assert.True(game.SaveGameSaveData(0));

			game.GameData.User.Jewel = 0;
			game.GameData.Player.Gold = 0;
			game.GameData.Scenario.Flags[48] = 0;
			Assert.True(game.LoadGameSaveData(0));
			Assert.Equal(37, game.GameData.User.Jewel);
			Assert.Equal(1234, game.GameData.Player.Gold);
			Assert.Equal(5, game.GameData.Scenario.Flags[48]);
		}

		[Fact]
		public void SaveFromAnotherDeviceIsRefused()
		{
			GameMain game = InProcessGame.Start();
			Assert.True(game.SaveGameSaveData(0));
			string id = Path.Combine(InProcessGame.Documents, "UniqueID");
			string mine = File.ReadAllText(id);
			File.WriteAllText(id, System.Guid.NewGuid().ToString("N"));
			try
			{
				Assert.False(game.LoadGameSaveData(0));
				Assert.Null(game.LoadGameSaveDataHeader(0));
			}
			finally
			{
				File.WriteAllText(id, mine);
				game.GameData.Format();
			}
		}
	}
}

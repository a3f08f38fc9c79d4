using System.IO;
using Xunit;

namespace JaldaVel.Tests
{
	[Collection("game")]
	public class StartTests
	{
		// The new game from the title (its save and the pub): TitleTests.NewGameThenContinueFromTheTitle.
		[Fact]
		public void QuitDuringTheLogosEndsTheProgram()
		{
			// Terminate runs before the game is set up and the loop ends at the quit frame: the presses
			// after it never start a game.
			string docs = GameProcess.NewDocuments();
			Assert.Equal(0, GameProcess.Run(docs, "20 press Circle 2", "40 quit", "60 touch 480 272 2", "120 press Circle 2"));
			Assert.False(File.Exists(Path.Combine(docs, "Main0.sav")));
		}
	}
}

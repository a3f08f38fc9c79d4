using System.IO;
using Xunit;

namespace JaldaVel.Tests
{
	[Collection("game")]
	public class StartTests
	{
		[Fact]
		public void NewGameFromTheTitleWritesTheSave()
		{
			string docs = GameProcess.NewDocuments();
			int code = GameProcess.Run(docs, "20 press Circle 2", "60 press Circle 2", "80 touch 480 272 2", "120 press Circle 2", "300 quit");
			Assert.Equal(0, code);
			Assert.True(File.Exists(Path.Combine(docs, "Main0.sav")));
			Assert.True(InProcessGame.LoadSave(docs));
		}
	}
}

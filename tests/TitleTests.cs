using System;
using System.IO;
using System.Linq;
using System.Text;
using Alvanix.rLib;
using JaldaVel.Data;
using Xunit;

namespace JaldaVel.Tests
{
	[Collection("game")]
	public class TitleTests
	{
		// Skip logo 1 (Circle) and logo 2 (a touch), press at the title; the load question takes input from about frame 190.
		static string[] Input(params string[] lines)
		{
			return new[] { "20 press Circle 2", "60 touch 480 272 2", "120 press Circle 2" }.Concat(lines).ToArray();
		}

		/// <summary>A folder whose slot 0 holds a new game changed by change, saved on this process's device (or another).</summary>
		static string SaveFolder(Action<GameData> change, bool sameDevice = true, bool old = false, bool dungeon = false)
		{
			GameMain game = InProcessGame.Start();
			string docs = GameProcess.NewDocuments();
			if (sameDevice) File.Copy(Path.Combine(InProcessGame.Documents, "UniqueID"), Path.Combine(docs, "UniqueID"));
			GameData data = new GameData();
			data.Format();
			change(data);
			Func<byte[], byte[]> file = plain => Encoding.ASCII.GetBytes("$SLogue$").Concat(rEncryption.Encrypt(plain, game.PSD)).ToArray();
			byte[] main = data.Store();
			if (old) main[4 + BitConverter.ToInt32(main, 0)] = 0;	// GameData's version, after the device id
			File.WriteAllBytes(Path.Combine(docs, "Main0.sav"), file(main));
			if (dungeon) File.WriteAllBytes(Path.Combine(docs, "Sub0.sav"), file(data.StoreBreakData()));
			return docs;
		}

		[Fact]
		public void NewGameThenContinueFromTheTitle()
		{
			string docs = GameProcess.NewDocuments(), main = Path.Combine(docs, "Main0.sav");
			Assert.Equal(0, GameProcess.Run(docs, Input("300 quit")));	// no save: a new game in the pub, saved at once
			Assert.True(InProcessGame.LoadSave(docs));
			Assert.Equal(PlaceID.TownPub, GameMain.I.GameData.User.Place);
			GameMain.I.GameData.User.Place = PlaceID.TownGuild;
			Assert.True(InProcessGame.WriteSave(docs, false));
			byte[] saved = File.ReadAllBytes(main);

			Assert.Equal(0, GameProcess.Run(docs, Input("200 press Cross 2", "300 quit")));	// cancel: no town, nothing written
			Assert.Equal(saved, File.ReadAllBytes(main));
			// No goes back to the title, whose press asks again; yes goes to the guild, where the menu's Break
			// saves the place it is in (Triangle three times: the town reads the pad every third frame).
			Assert.Equal(0, GameProcess.Run(docs, Input("200 press Down 2", "230 press Circle 2", "260 press Circle 2",
				"340 press Circle 2", "560 press Triangle", "562 press Triangle", "564 press Triangle", "600 press Up 2",
				"620 press Circle 2", "700 quit")));
			Assert.NotEqual(saved, File.ReadAllBytes(main));
			Assert.True(InProcessGame.LoadSave(docs));
			Assert.Equal(PlaceID.TownGuild, GameMain.I.GameData.User.Place);
		}

		[Fact]
		public void SaveOlderThanVersionOneShowsTheNoticeFirst()
		{
			string docs = SaveFolder(d => { }, old: true), main = Path.Combine(docs, "Main0.sav");
			byte[] saved = File.ReadAllBytes(main);
			// The notice takes the first press, so Down and Circle answer no: still at the title.
			Assert.Equal(0, GameProcess.Run(docs, Input("200 press Circle 2", "230 press Down 2", "250 press Circle 2", "320 quit")));
			Assert.Equal(saved, File.ReadAllBytes(main));
			Assert.Equal(0, GameProcess.Run(docs, Input("200 press Circle 2", "230 press Circle 2", "320 quit")));
			Assert.True(InProcessGame.LoadSave(docs));
			Assert.Equal(GameData.CurrentVersion, GameMain.I.GameData.Version);	// written anew: no notice next time
		}

		[Fact]
		public void SaveOfAnotherDeviceStartsANewGame()
		{
			string docs = SaveFolder(d => d.User.Place = PlaceID.TownGuild, sameDevice: false);
			Assert.Equal(0, GameProcess.Run(docs, Input("300 quit")));
			Assert.True(InProcessGame.LoadSave(docs));	// now this device's save
			Assert.Equal(PlaceID.TownPub, GameMain.I.GameData.User.Place);
		}

		[Fact]
		public void ContinueGoesIntoTheSuspendedDungeon()
		{
			string docs = SaveFolder(d => { d.User.Place = PlaceID.TownGuild; d.User.IsDungeonPlaying = d.User.IsDungeonBreak = true; }, dungeon: true);
			Assert.Equal(0, GameProcess.Run(docs, Input("200 press Circle 2", "300 quit")));
			try
			{
				Assert.True(InProcessGame.LoadSave(docs));
				UserData user = GameMain.I.GameData.User;
				// Entering the dungeon saves it as running, with the dungeon's return place.
				Assert.True(user.IsDungeonPlaying && !user.IsDungeonBreak);
				Assert.Equal(PlaceID.TownMain, user.Place);
			}
			finally
			{
				GameMain.I.GameData.User.IsDungeonPlaying = false;
			}
		}
	}
}

using JaldaVel.Data;
using Xunit;

namespace JaldaVel.Tests
{
	[Collection("game")]
	public class ItemTests
	{
		static PlayerCharacter NewPlayer(out PlayerData data)
		{
			GameMain game = InProcessGame.Start();
			data = new PlayerData(game.GameData.Player);
			data.Items.Clear();
			data.Sword = null; data.Shield = null; data.Arrow = null; data.Ring = null;
			return new PlayerCharacter(data, null);
		}

		[Fact]
		public void JFScratch()	// JFDBG temporary
		{
			string baseDir = "/tmp/jf/base";
			string[] run1 = System.IO.File.ReadAllLines("/tmp/jf/run1.txt");
			if (!System.IO.File.Exists(baseDir + "/Sub0.sav"))
			{
				System.IO.Directory.CreateDirectory(baseDir);
				Assert.Equal(0, GameProcess.Run(baseDir, run1));
			}
			foreach (string s in (System.Environment.GetEnvironmentVariable("JFSEEDS") ?? "1").Split(','))
			{
				string docs = "/tmp/jf/s" + s;
				if (System.IO.Directory.Exists(docs)) System.IO.Directory.Delete(docs, true);
				System.IO.Directory.CreateDirectory(docs);
				foreach (string f in System.IO.Directory.GetFiles(baseDir)) System.IO.File.Copy(f, docs + "/" + System.IO.Path.GetFileName(f));
				Assert.True(InProcessGame.LoadSave(docs));
				GameData g = GameMain.I.GameData;
				g.Dungeon.RandomSeed = int.Parse(s); g.Dungeon.FloorNumber = int.Parse(System.Environment.GetEnvironmentVariable("JFFLOOR") ?? "4");
				g.Dungeon.ClearActionList(); g.User.IsDungeonBreak = true;
				Assert.True(InProcessGame.WriteSave(docs, true));
				System.Environment.SetEnvironmentVariable("JEDBG", "1");
				GameProcess.Run(docs, System.IO.File.ReadAllLines("/tmp/jf/run2.txt"));
			}
		}

		[Fact]
		public void CursedEquipmentStaysOn()
		{
			PlayerCharacter player = NewPlayer(out PlayerData data);
			ItemSword sword = (ItemSword)ItemFactory.Create(ItemType.Sword, 0), other = (ItemSword)sword.Clone();
			sword.Performance = 2;
			data.Items.Add(sword); data.Items.Add(other);
			string hidden = sword.CatalogName;
			Assert.True(sword.Equip(player, true));
			Assert.Same(sword, data.Sword);
			Assert.NotEqual(hidden, sword.CatalogName);	// equipping shows the bonus
			Assert.True(sword.Equip(player, false));
			Assert.Null(data.Sword);

			sword.IsCursed = true;
			Assert.True(sword.Equip(player, true));	// a cursed sword goes on
			Assert.False(sword.Equip(player, false));	// and stays on
			Assert.False(other.Equip(player, true));	// nor can another take its place
			Assert.Same(sword, data.Sword);

			ItemArrow arrow = (ItemArrow)ItemFactory.Create(ItemType.Arrow, 1);
			arrow.IsCursed = true;
			data.Items.Add(arrow);
			arrow.Equip(player, true);
			Assert.False(arrow.Equip(player, false));
			Assert.Same(arrow, data.Arrow);
		}
	}
}

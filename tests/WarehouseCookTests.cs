using System.Collections.Generic;
using System.Linq;
using Alvanix.rLib;
using JaldaVel.Data;
using Xunit;

namespace JaldaVel.Tests
{
	[Collection("game")]
	public class WarehouseCookTests
	{
		// New game, the pub's opening played, then the player at (5,3) turns to an NPC beside him.
		static List<string> TalkTo(string side)
		{
			return new List<string> { "20 press Circle 2", "60 press Circle 2", "120 press Circle 2", "200 press Circle 2",
				"220 press Circle 2", "240 press Circle 2", "340 press " + side + " 3" };
		}

		// One press every 20 frames from frame `at`: "Circle*3 Down _" ('_' waits 20 frames).
		static int Steps(List<string> input, int at, string steps)
		{
			foreach (string step in steps.Split(' '))
			{
				string[] s = step.Split('*');
				for (int n = s.Length > 1 ? int.Parse(s[1]) : 1; n > 0; n--, at += 20)
				{
					if (s[0] != "_") input.Add(at + " press " + s[0] + " 2");
				}
			}
			return at;
		}

		static string Kinds(IEnumerable<IItem> items)
		{
			return string.Join(",", items.Select(i => i.Type));
		}

		[Fact]
		public void WarehouseTakesTwoInTakesOneOutExchangesOneAndTheSaveKeepsThem()
		{
			var input = TalkTo("Left");
			// Kamerina opens storage 14 and gives a drug, a scroll and a wand (a sword is stored). Take in:
			// sort, mark rows 0 and 1, take them in; exchange the last bag item with storage row 0; back,
			// take out storage row 0; leave, then menu Break saves.
			int at = Steps(input, 370, "Circle _ Circle*5 Select Square Down Square Circle*2 Up Circle Down*2 Circle*2 " +
				"Cross Down Circle*3 Cross*2 _*2 Triangle _ Down*5 Circle _*2 Circle*3");
			input.Add(at + 200 + " quit");
			string docs = GameProcess.NewDocuments();
			Assert.Equal(0, GameProcess.Run(docs, input.ToArray()));
			Assert.True(InProcessGame.LoadSave(docs));
			GameData data = GameMain.I.GameData;
			Assert.Equal(1, data.Scenario.Flags[14]);
			Assert.Equal("Scroll,Drug", Kinds(data.Town.StorageItems));
			Assert.Equal("Sword,Wand", Kinds(data.Player.Items));
		}

		// A press of one button on a window, then a frame with nothing pressed.
		static void Press(IMenuWindow window, VButton button)
		{
			Pad.Press(window, button);
			window.Update(1 / 60f);
		}

		// Opens the warehouse window on a source and chooses row 0, then the operate panel's row 0 (take in / take out).
		static void MoveFirst(CharacterBase owner, WarehouseWindow.Source source)
		{
			var window = new WarehouseWindow(owner) { ItemSource = source };
			window.Create();
			window.Open();
			Press(window, VButton.Decide);
			Press(window, VButton.Decide);
			window.Dispose();
		}

		// The game in this process with the town's texts loaded, as the town scene loads them.
		static GameMain StartInTown()
		{
			GameMain game = InProcessGame.Start();
			game.TextManager.Load(TextResourceID.EventCommon);
			while (!game.TextManager.IsLoaded(TextResourceID.EventCommon)) System.Threading.Thread.Sleep(10);
			return game;
		}

		[Fact]
		public void StorageHoldsSevenPerOwnedStorageAndTheWindowKeepsTheLimits()
		{
			GameMain game = StartInTown();
			TownData town = game.GameData.Town;
			// No storage owned, nothing stored, an empty bag.
			System.Action reset = () =>
			{
				game.GameData.Format();
				town.StorageItems.Clear();
				System.Array.Clear(game.GameData.Scenario.Flags, 14, 7);
				town.CheckStorageFlag();
				System.Array.Clear(town.PurchaseStorages, 0, town.PurchaseStorages.Length);
			};
			try
			{
				reset();
				var player = new PlayerCharacter(game.GameData.Player, null);
				Assert.Equal(0, town.StorageCapacity);
				game.GameData.Scenario.Flags[14] = game.GameData.Scenario.Flags[20] = 1;
				town.CheckStorageFlag();
				town.PurchaseStorages[0] = true;
				Assert.Equal(21, town.StorageCapacity);
				game.GameData.Scenario.Flags[20] = 0;
				town.CheckStorageFlag();
				town.PurchaseStorages[0] = false;
				for (int i = 0; i < 7; i++) Assert.True(town.AddStorageItem(ItemFactory.Create(ItemType.Drug, 0)));
				Assert.False(town.AddStorageItem(ItemFactory.Create(ItemType.Scroll, 0)));

				// Storage full: take in is refused.
				player.Status.AddItem(ItemFactory.Create(ItemType.Scroll, 0));
				MoveFirst(player, WarehouseWindow.Source.Player);
				Assert.Equal(7, town.StorageItems.Count);
				Assert.Equal(1, player.Status.ItemNum);

				// 21 in the bag: take out is refused; at 20 it goes.
				for (int i = 1; i < 21; i++) player.Status.AddItem(ItemFactory.Create(ItemType.Scroll, 0));
				MoveFirst(player, WarehouseWindow.Source.Warehouse);
				Assert.Equal(7, town.StorageItems.Count);
				player.LoseItem(player.Status.GetItem(0));
				MoveFirst(player, WarehouseWindow.Source.Warehouse);
				Assert.Equal(6, town.StorageItems.Count);
				Assert.Equal(21, player.Status.ItemNum);

				// A mark does not outlive a sort: row 1 marked, sorted, then row 0 under the cursor is taken in.
				reset();
				game.GameData.Scenario.Flags[14] = 1;
				town.CheckStorageFlag();
				player.Status.AddItem(ItemFactory.Create(ItemType.Drug, 0));
				player.Status.AddItem(ItemFactory.Create(ItemType.Scroll, 0));
				var window = new WarehouseWindow(player) { ItemSource = WarehouseWindow.Source.Player };
				window.Create();
				window.Open();
				foreach (VButton button in new[] { VButton.Down, VButton.Multi, VButton.Up, VButton.Sort, VButton.Decide, VButton.Decide })
					Press(window, button);
				window.Dispose();
				Assert.Equal("Scroll", Kinds(town.StorageItems));
				Assert.Equal("Drug", Kinds(game.GameData.Player.Items));
			}
			finally
			{
				reset();
			}
		}

		[Fact]
		public void ASpecialRecipeCanBeChosenOnlyWithTheJewelsForIt()
		{
			GameMain game = StartInTown();
			var recipe = new SpecialRecipeData { Name = TextEC.Recipe_004, Jewel = 10, Function = new RecipeFunctionData[2] };
			int held = game.GameData.User.Jewel;
			try
			{
				foreach (int jewel in new[] { 9, 10 })
				{
					game.GameData.User.Jewel = jewel;
					var list = new SpecialRecipeList(new[] { recipe }) { ExplainWindow = new SimpleTextMenu() };
					list.ExplainWindow.Initialize(1, 3, new rRect(180, 410, 600, 40), rAnchor.At.Center, new[] { "", "", "" });
					list.ExplainWindow.Create();
					list.Create();
					list.Open();
					Press(list, VButton.Decide);
					Assert.Equal(jewel < 10, list.IsOpen);	// chosen: the list closes
					list.Dispose();
				}
			}
			finally
			{
				game.GameData.User.Jewel = held;
			}
		}

		[Fact]
		public void CookingUsesTheFoodRightOrWrongAndASpecialRecipeNeedsTheJewels()
		{
			var input = TalkTo("Right");
			// Alter gives two of each food. Broil recipe 3 (foods 1 and 2): first with foods 0 and 2 (wrong),
			// then with 2 and 1 (right, other order); then special: the 100-jewel row is refused, the
			// 10-jewel one bought.
			int at = Steps(input, 370, "Circle _ Circle*3 _ Down*2 Circle*3 Down Circle*2 Down Circle*3 Up Circle*2 _*2 " +
				"Circle*3 _ Down*2 Circle*5 Down Circle Right Down Circle*2 Up Circle*3 _*2 " +
				"Circle*3 _ Down*4 Circle Down Circle Up Circle*4");
			input.Add(at + 100 + " quit");
			string docs = GameProcess.NewDocuments();
			Assert.Equal(0, GameProcess.Run(docs, input.ToArray()));
			Assert.True(InProcessGame.LoadSave(docs));
			GameData data = GameMain.I.GameData;
			Assert.Equal(new short[] { 1, 1, 0 }, data.Town.FoodStocks.Take(3));
			Assert.Equal(TownData.RecipeLevel.Master, data.Town.GetRecipeLevel((RecipeID)2));
			HeroLevel[] hero = GameMain.I.Database.HeroDB.DB;
			int hp = hero[0].Hp + 5;	// the base and the recipe's MaxHPPlus, then the levels from 70 exp
			for (int lv = 1; lv < hero.Length && hero[lv].Exp <= 70; lv++) hp += hero[lv].Hp;
			Assert.Equal(hp, data.Player.MaxHP);
			Assert.Equal(30 + 40, data.Player.Exp);
			Assert.Equal(CookFuncType.ExpIncrease, data.Player.CookEffect.Type);
			Assert.Equal(40, data.User.Jewel);
		}
	}
}

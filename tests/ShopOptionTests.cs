/*
 * Town tests of two kinds. GameProcess runs the built game on frame-stamped input, then the slot 0
 * save it leaves is loaded here and checked. Other tests drive ShopMenu, RankingWindow and the
 * purchase manager directly, through Pad.Press one frame at a time. The in-process tests share
 * GameMain.I, so each one restores the data it changed.
 */
using System.Collections.Generic;
using System.Reflection;
using Alvanix.rLib;
using JaldaVel.Data;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Services;
using Sce.PlayStation.HighLevel.UI;
using Xunit;

namespace JaldaVel.Tests
{
	[Collection("game")]
	public class ShopOptionTests
	{
		/// <summary>
		/// Five Circle presses, held 2 frames each, pass the opening screens; the trailing '|' lets
		/// a test's lines follow straight on.
		/// </summary>
		const string Skip = "20 press Circle 2|60 press Circle 2|120 press Circle 2|400 press Circle 2|450 press Circle 2|";

		static string[] Input(string lines)
		{
			// For example, Skip plus "3260 quit" splits into six input lines, the last of them
			// "3260 quit".
			return (Skip + lines).Split('|');
		}

		// New game; menu Addon, jewel exchange: two drugs for 10 jewels each; Alfine (up-left) buys both
		// for 30G each, then sells one back for 60G; Fred (up-right): staff roll, then a score and the
		// unlocks; the ranking board (examined from (3,4)): Dungeon_001, its ranking; menu Option: the unlocked
		// Bunny costume; menu Break saves.
		[Fact]
		public void TownShopRankingBoardAndStaffRollFromTheStart()
		{
			string docs = GameProcess.NewDocuments();
			Assert.Equal(0, GameProcess.Run(docs, Input(
				"520 press Triangle 3|560 press Down 2|580 press Down 2|600 press Circle 2|640 press Down 2|660 press Circle 2|" +
				"720 press Circle 2|740 press Circle 2|790 press Cross 2|830 press Cross 2|870 press Cross 2|" +
				"910 press Up,Left 3|930 press Circle 3|990 press Circle 2|1030 press Down 2|1050 press Circle 2|1110 press Circle 2|" +
				"1140 press Circle 2|1200 press Circle 3|1260 press Circle 2|1290 press Up 2|1310 press Circle 2|1360 press Circle 2|" +
				"1400 press Cross 2|1460 press Up,Right 3|1482 press Circle 3|1540 press Circle 2|1580 press Circle 2|" +
				"2260 press Down 3|2290 press Left 3|2320 press Left 3|2350 press Left 3|2380 press Right 3|" +
				"2421 press Circle 3|2480 press Circle 2|2540 press Circle 2|2600 press Cross 2|" +
				"2662 press Triangle 3|2700 press Down 2|2720 press Down 2|2740 press Down 2|2760 press Circle 2|2800 press Down 2|" +
				"2820 press Down 2|2840 press Down 2|2860 press Down 2|2880 press Down 2|2900 press Down 2|2920 press Right 2|" +
				"2940 press Cross 2|2980 press Down 2|3000 press Down 2|3020 press Circle 2|3080 press Circle 2|3140 press Circle 2|3260 quit")));

			Assert.True(InProcessGame.LoadSave(docs));
			GameData data = GameMain.I.GameData;
			Assert.Equal(0, data.Player.Gold);
			Assert.Equal(30, data.User.Jewel);
			IItem item = Assert.Single(data.Player.Items);
			Assert.Equal(ItemType.Drug, item.Type);
			Assert.Equal(1200, Assert.Single(data.User.DungeonPlayInfoList[(int)DungeonID.Dungeon_001].Ranking.Entries).Score);
			Assert.True(data.User.UnlockCostume[1]);
			Assert.True(data.User.UnlockIllustTouch);
			Assert.Equal(CostumeType.Bunny, data.Option.Cosutume);
			// The costume and the data are reset because later tests reuse the same GameData.
			data.Option.Cosutume = CostumeType.Normal;
			data.Format();
		}

		// Square over a ranking: the tweet dialog, and the ranking takes no pad; Tweet (touched) hands the text to
		// LogueTwitter, the sign-in is refused and its error dialog holds the game until OK; then the ranking takes
		// the pad again. Cancel (touched): nothing is posted.
		[Fact]
		public void RankingWindowOpensTheTweetDialogAndARefusedTweetHoldsTheGameUntilOK()
		{
			GameMain game = InProcessGame.Start();
			// The platform UI's private static Dialogs list shows which dialogs are open at any
			// point.
			var dialogs = (List<Dialog>)typeof(UISystem).GetField("Dialogs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			// A touch lifted at screen x y, taken by the platform UI as UIManager.Update does.
			System.Action<float, float> touch = (x, y) =>
			{
				// Screen pixels map to -0.5..0.5, so the centre (480,272) becomes (0,0) and
				// (481,270) becomes about (0.001,-0.004); no touch reaches the UI while UIManager
				// is disabled.
				if (game.UIManager.IsEnable) UISystem.Update(new List<TouchData> { new TouchData { Status = TouchStatus.Up, X = x / 960f - 0.5f, Y = y / 544f - 0.5f } });
			};
			var window = new RankingWindow(DungeonID.Dungeon_001);
			window.Create();
			window.Open();

			Pad.Press(window, VButton.Shoot);
			Assert.True(Assert.IsType<TweetDialog>(Assert.Single(dialogs)).IsOpen);
			// With the tweet dialog open, Cancel does not reach the ranking, which stays open.
			Pad.Press(window, VButton.Cancel);
			Assert.True(window.IsOpen);
			touch(481, 270);
			// A single frame of Twitter's update is enough to produce the refused sign-in and its
			// error dialog.
			game.Twitter.Update(1 / 60f);
			Assert.Equal("Could not sign in to Twitter.", Assert.IsType<ErrorDialog>(Assert.Single(dialogs)).Message);
			Assert.True(game.Twitter.IsBusy);
			Assert.True(game.UIManager.IsEnable);
			// This touch hits OK on the error dialog, which ends the busy state.
			touch(240, 130);
			Assert.False(game.Twitter.IsBusy);
			// The pad works on the ranking again: Cancel closes it, and the UI goes off.
			Pad.Press(window, VButton.Cancel);
			Assert.False(window.IsOpen);
			Assert.False(game.UIManager.IsEnable);
			window.Dispose();

			window = new RankingWindow(DungeonID.Dungeon_001);
			window.Create();
			window.Open();
			Pad.Press(window, VButton.Shoot);
			// This touch hits Cancel, so no dialog stays open and nothing is posted.
			touch(158, 270);
			Assert.Empty(dialogs);
			Assert.False(game.Twitter.IsBusy);
			Pad.Press(window, VButton.Cancel);
			Assert.False(window.IsOpen);
			Assert.False(game.UIManager.IsEnable);
			window.Dispose();
		}

		/// <summary>Opens the shop, takes the goods of the row and closes it.</summary>
		static void Choose(ShopMenu shop, int row)
		{
			shop.Create();
			shop.Open(false);
			// Each Down moves one row. The menu is disposed after each use, so every Choose begins
			// from a newly built menu.
			for (int i = 0; i < row; i++) Pad.Press(shop, VButton.Down);
			Pad.Press(shop, VButton.Decide);
			shop.Dispose();
		}

		[Fact]
		public void ShopSellsForGoldIntoABagBelow21AndBuysForThePurchasePrice()
		{
			GameData data = InProcessGame.Start().GameData;
			try
			{
				var player = new PlayerCharacter(data.Player, null);
				var owner = new PlayerCharacter(new PlayerData(), null);
				// The owner's only stock is this drug, so row 0 always refers to it.
				owner.Status.AddItem(ItemFactory.Create(ItemType.Drug, 0));	// sale price 60G, purchase price 30G

				// 59G is under the 60G price, so the sale is refused.
				data.Player.Gold = 59;
				Choose(new ShopMenu(owner, player, true), 0);
				Assert.Equal(59, data.Player.Gold);
				Assert.Empty(data.Player.Items);

				data.Player.Gold = 100;
				// A full bag of 21 refuses the drug even though the player has 100G.
				for (int i = 0; i < 21; i++) data.Player.Items.Add(ItemFactory.Create(ItemType.Drug, 1));
				Choose(new ShopMenu(owner, player, true), 0);
				Assert.Equal(100, data.Player.Gold);
				Assert.Equal(21, data.Player.Items.Count);

				data.Player.Items.Clear();
				Choose(new ShopMenu(owner, player, true), 0);
				// With an empty bag, 100 - 60 = 40G, and the drug moves from the owner to the
				// player.
				Assert.Equal(40, data.Player.Gold);
				Assert.Single(data.Player.Items);
				Assert.Equal(0, owner.Status.ItemNum);

				// Passing false makes the shop buy: the player sells the drug back for 30G, giving
				// 40 + 30 = 70.
				Choose(new ShopMenu(owner, player, false), 0);
				Assert.Equal(70, data.Player.Gold);
				Assert.Empty(data.Player.Items);
			}
			finally
			{
				data.Format();
			}
		}

		// Menu Option: BGM off, StepAttack on; Help: page button, then Decide through the 9 pages; Addon,
		// jewel exchange: a drug for 10 jewels; gem shop: JWL001 refused; menu Break saves. Then Continue.
		[Fact]
		public void OptionsHelpAndAddonFromTheStartAndOptionsInTheNextRun()
		{
			string docs = GameProcess.NewDocuments();
			Assert.Equal(0, GameProcess.Run(docs, Input(
				"520 press Triangle 3|560 press Down 2|580 press Down 2|600 press Down 2|620 press Circle 2|" +
				"660 press Right 2|680 press Down 2|700 press Down 2|720 press Right 2|740 press Cross 2|" +
				"780 press Down 2|800 press Circle 2|840 press Right 2|860 press Circle 2|880 press Circle 2|900 press Circle 2|" +
				"920 press Circle 2|940 press Circle 2|960 press Circle 2|980 press Circle 2|1000 press Circle 2|" +
				"1040 press Up 2|1060 press Up 2|1080 press Circle 2|1120 press Down 2|1140 press Circle 2|1200 press Circle 2|" +
				"1240 press Cross 2|1280 press Up 2|1300 press Circle 2|1360 press Circle 2|1420 press Cross 2|1460 press Cross 2|" +
				"1500 press Down 2|1520 press Down 2|1540 press Down 2|1560 press Circle 2|1640 press Circle 2|1700 press Circle 2|1900 quit")));
			Assert.True(InProcessGame.LoadSave(docs));
			Assert.Equal(40, GameMain.I.GameData.User.Jewel);
			Assert.Equal(ItemType.Drug, Assert.Single(GameMain.I.GameData.Player.Items).Type);

			// A second process only continues and quits, so the options checked below come from
			// the save it loaded.
			Assert.Equal(0, GameProcess.Run(docs, "20 press Circle 2", "60 press Circle 2", "120 press Circle 2", "200 press Circle 2", "400 quit"));
			Assert.True(InProcessGame.LoadSave(docs));
			OptionData option = GameMain.I.GameData.Option;
			Assert.False(option.Bgm);
			Assert.True(option.StepAttack);
			Assert.True(option.Se);
			// With Bgm off after loading, the sound manager's BGM master volume is 0.
			Assert.Equal(0f, GameMain.I.SoundManager.MasterVolumeBgm);
			option.Bgm = true;
			option.StepAttack = false;
			GameMain.I.GameData.Format();
		}

		[Fact]
		public void JewelExchangeNeedsTheJewelsAndBagRoom()
		{
			GameData data = InProcessGame.Start().GameData;
			try
			{
				var player = new PlayerCharacter(data.Player, null);
				// As AddonMenuWindow builds it: one drug for 10 jewels, then the storages (25, 50, ...).
				System.Action<int> trade = row => Choose(new ShopMenu(new List<IItem> { ItemFactory.Create(ItemType.Drug, 0) },
					new short[] { 10 }, StorageExtendJewelData.sData, player), row);

				data.User.Jewel = 9;
				// 9 jewels are below 10, so nothing is traded.
				trade(0);
				Assert.Equal(9, data.User.Jewel);
				Assert.Empty(data.Player.Items);

				data.User.Jewel = 50;
				for (int i = 0; i < 21; i++) data.Player.Items.Add(ItemFactory.Create(ItemType.Drug, 1));
				// With the bag full, the trade is refused and the 50 jewels are kept.
				trade(0);
				Assert.Equal(50, data.User.Jewel);
				data.Player.Items.Clear();
				// With room in the bag, 50 - 10 = 40 jewels, and the drug is added.
				trade(0);
				Assert.Equal(40, data.User.Jewel);
				Assert.Single(data.Player.Items);

				data.User.Jewel = 24;
				// 24 jewels are short of 25, so the storage stays unbought; with exactly 25 it is
				// bought, leaving 0.
				trade(1);
				Assert.False(data.Town.PurchaseStorages[0]);
				data.User.Jewel = 25;
				trade(1);
				Assert.True(data.Town.PurchaseStorages[0]);
				Assert.Equal(0, data.User.Jewel);
			}
			finally
			{
				data.Format();
				data.User.Jewel = 50;
			}
		}

		[Fact]
		public void GemShopListsSevenProductsAndCreditsJewelsOnlyForAPaidPurchase()
		{
			GameMain game = InProcessGame.Start();
			LoguePurchase store = game.PurchaseManager;
			// Five updates at 1/60 s each; the checks after each call expect the store's request
			// to have finished within them.
			System.Action frames = () => { for (int i = 0; i < 5; i++) store.Update(1 / 60f); };
			int jewel = game.GameData.User.Jewel;
			store.Reset();
			store.GetAllItemInfo();
			frames();
			Assert.False(store.IsBusy);
			List<iPurchaseItem> items = store.GetItemList();
			Assert.Equal(new[] { "JWL001", "JWL002", "JWL003", "JWL004", "JWL005", "JWL006", "JWL007" }, items.ConvertAll(i => i.Label));

			iPurchaseItem paid = null;
			// With no paid mark, the purchase fails with BILLING_NOT_COMPLETE, no jewels are added
			// and the callback is never called.
			Assert.True(store.Purchase(items[0], i => paid = i));
			frames();
			Assert.True(store.IsError);
			Assert.Equal(rErrorKind.BILLING_NOT_COMPLETE, store.ErrorID);
			Assert.Equal(jewel, game.GameData.User.Jewel);
			Assert.Null(paid);
			// Reset clears the error before the second attempt.
			store.Reset();

			// Once JWL001 is marked paid, the same purchase succeeds, adds 100 jewels and calls
			// the callback.
			InAppPurchaseDialog.SetPaid("JWL001");
			Assert.True(store.Purchase(items[0], i => paid = i));
			frames();
			Assert.False(store.IsError);
			Assert.Equal(jewel + 100, game.GameData.User.Jewel);
			Assert.NotNull(paid);
			game.GameData.User.Jewel = jewel;
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using JaldaVel.Data;
using Xunit;

namespace JaldaVel.Tests
{
	[Collection("game")]
	public class ItemTests
	{
		// New game; the chest in TownHouse1 (JG's items and the item kit); back to the pub, Elias, "Go"; quit on floor 1.
		static readonly string[] ToTheDungeon = { "20 press Circle 2", "60 press Circle 2", "80 touch 480 272 2", "120 press Circle 2",
			"300 press Circle 2", "400 press Circle 2", "500 press Down 3", "540 press Down 3", "670 press Right 3", "700 press Right 3",
			"730 press Right 3", "760 press Right 3", "790 press Right 3", "820 press Right 3", "850 press Down 3", "1000 press Cross,Up 3",
			"1030 press Circle 2", "1070 press Down 3", "1190 press Left 3", "1220 press Left 3", "1250 press Left 3", "1280 press Left 3",
			"1310 press Left 3", "1340 press Left 3", "1370 press Down 3", "1500 press Up 3", "1559 press Circle 2", "1659 press Circle 2",
			"1759 press Circle 2", "1950 quit" };

		// Continue into the suspended run, then the steps: "wait buttons...", a button pressed 2 frames every 20 ("Down*3": three
		// times), "text:X" the next keyboard's text. Bag at the start: Drug2 Drug2 Sword2 Sword0 Shield0 Arrow1x10 Drug3 Scroll0
		// Scroll1 Wand0 Food1; 7 rows a page. Floor index 4 of seed 52: one room, player (9,13), ring (12,14), trip trap (17,10),
		// sword (21,20), stairs (24,16), two slimes coming along row 14.
		static readonly string[] OnFloor5 = {
			"20 Triangle Circle Down*3 Circle Circle", "80 Triangle Circle Down*4 Circle Circle", "80 Triangle Circle Down*5 Circle Circle",	// equip sword, shield, arrows
			"80 Triangle Circle Down*6 Circle Circle", "80 Triangle Circle Right Down*2 Circle Circle",	// drink Drug3, eat Food1
			"80 Right Right Down,Right", "150 Cross,Right", "40 Triangle Circle Right Down Circle Circle",	// walk onto the ring, face right, zap a slime
			"120 Square", "120 Triangle Circle Circle Down Circle",	// shoot the other slime, throw Drug2 at it
			"200 text:Jf Triangle Circle Right Down Circle Down*3 Circle", "60 Triangle",	// name the ring
			"60 Triangle Circle Right Down Circle Circle", "120 Triangle Circle Down*4 Circle Circle",	// equip the ring, unequip the arrows
			"120 Triangle Circle Circle Down*2 Circle", "120 Triangle Down Circle Circle Circle",	// put Drug2, pick it up (foot menu)
			"120 Triangle Circle Right Down Circle Down*2 Circle", "120 Triangle Circle Down*4 Circle Down*2 Circle",	// put it, exchange Scroll0 for it
			"120 Triangle Down*5 Circle Circle" };	// suspend (Break, Save)
		// After Continue replays the steps above.
		static readonly string[] OnFloor5Resumed = {
			"120 Up,Right*4 Right", "100 Left Right",	// onto the trap, again (the first roll fails)
			"120 Down,Right*4 Down*5", "60 Circle,R", "60 Down",	// wait for the chapman, walk onto the sword
			"100 Triangle Circle Down*4 Circle Circle Right Down*2 Circle",	// read Scroll1 on the new sword
			"100 Triangle Circle Select Triangle", "100 Triangle Circle Right Down Circle Circle",	// sort, drink the slime's Drug0
			"150 Up,Right*3", "100 Up" };	// the stairs

		static string[] Continue(params string[] steps)
		{
			var lines = new List<string> { "20 press Circle 2", "60 touch 480 272 2", "120 press Circle 2", "200 press Circle 2" };
			int f = 240;
			foreach (string step in steps)
			{
				string[] t = step.Split(' ');
				f += int.Parse(t[0]);
				foreach (string[] b in t.Skip(1).Select(b => b.Split('*')))
					for (int i = b.Length > 1 ? int.Parse(b[1]) : 1; 0 < i; i--)
						if (b[0].StartsWith("text:")) lines.Add(f + " text " + b[0].Substring(5));
						else { lines.Add(f + " press " + b[0] + " 2"); f += 20; }
			}
			lines.Add(f + 400 + " quit");
			return lines.ToArray();
		}

		[Fact]
		public void ItemsOnAFloorShowInTheNextSave()
		{
			string docs = GameProcess.NewDocuments();
			Assert.Equal(0, GameProcess.Run(docs, ToTheDungeon));
			Assert.True(InProcessGame.LoadSave(docs));
			GameData game = GameMain.I.GameData;
			Assert.Equal(11, game.Player.Items.Count);
			game.Dungeon.RandomSeed = 52;
			game.Dungeon.FloorNumber = 4;
			game.User.IsDungeonBreak = true;
			Assert.True(InProcessGame.WriteSave(docs, true));

			Assert.Equal(0, GameProcess.Run(docs, Continue(OnFloor5)));
			Assert.True(InProcessGame.LoadSave(docs));	// suspended: the next run replays the recorded actions
			Assert.Contains(GameMain.I.GameData.Dungeon.GetActionList(), a => a.type == DungeonData.ActionType.Exchange);
			Assert.Equal(0, GameProcess.Run(docs, Continue(OnFloor5Resumed)));
			Assert.True(InProcessGame.LoadSave(docs));
			game = GameMain.I.GameData;
			PlayerData p = game.Player;
			Assert.Equal(5, game.Dungeon.FloorNumber);	// down the stairs after it all
			Assert.Equal(35, p.MaxHP);	// Drug3: max HP +5 at full HP
			Assert.Equal(7, p.Strength);	// the trip trap
			Assert.Equal(6, p.Exp);	// the zapped and the poisoned slime
			Assert.Same(p.Sword, p.Items[0]);	// sorted: equipment first
			Assert.Equal(0, p.Sword.ID);
			Assert.NotNull(p.Shield);
			Assert.Null(p.Arrow);
			Assert.Equal(9, p.Items.OfType<ItemArrow>().Single().Quantity);
			Assert.Equal(0, p.Items.OfType<ItemWand>().Single().Quantity);
			Assert.Equal("Jf", p.GetUndefinedItemName(ItemType.Ring, 0));	// picked up by walking, named, worn
			Assert.Same(p.Ring, p.Items.OfType<ItemRing>().Single());
			Assert.True(p.IsIdentifiedItem(ItemType.Drug, 0));	// drunk while unknown
			Assert.False(p.Items.OfType<ItemSword>().Single(s => s != p.Sword && s.ID == 0).IsUnknown(null));	// read Scroll1 on it
			Assert.Equal(new[] { "Drug 2" }, p.Items.Where(i => i.Type > ItemType.Wand).Select(i => i.Type + " " + i.ID));	// read, exchanged, drunk, eaten, thrown
		}

		static PlayerCharacter NewPlayer(out PlayerData data)
		{
			GameMain game = InProcessGame.Start();
			data = new PlayerData(game.GameData.Player);
			data.Items.Clear();
			data.Sword = null; data.Shield = null; data.Arrow = null; data.Ring = null;
			return new PlayerCharacter(data, null);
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

		[Fact]
		public void ItemFunctionsChangeCharactersAndItems()
		{
			PlayerCharacter player = NewPlayer(out PlayerData data), other = NewPlayer(out PlayerData otherData);
			data.MaxHP = 30; data.HP = 10; data.Satiety = 50; data.Strength = data.MaxStrength = 8;
			IFunction onPlayer = new FunctionForCharacter(player, "test", player);
			Assert.True(onPlayer.Execute(new FunctionInfo(FunctionType.HpUp, 25)));
			Assert.Equal(30, data.HP);	// up to the maximum
			Assert.True(onPlayer.Execute(new FunctionInfo(FunctionType.HpDown, 5)));
			Assert.True(onPlayer.Execute(new FunctionInfo(FunctionType.HungerUp, 80)));
			Assert.True(onPlayer.Execute(new FunctionInfo(FunctionType.StrengthDown, 1)));
			Assert.False(onPlayer.Execute(new FunctionInfo(FunctionType.HpMaxUpIfFull, 5)));	// not at full HP
			Assert.Equal(new[] { 25, 30, 100, 7 }, new[] { data.HP, data.MaxHP, data.Satiety, data.Strength });

			ItemSword sword = (ItemSword)ItemFactory.Create(ItemType.Sword, 0);
			data.Items.Add(sword);
			sword.Equip(player, true);
			Assert.True(onPlayer.Execute(new FunctionInfo(FunctionType.Untie, -1)));	// curses what is worn
			Assert.True(sword.IsCursed);
			IFunction onSword = new FunctionForItem(player, "scroll", sword);
			Assert.True(onSword.Execute(new FunctionInfo(FunctionType.BuildupSword, 3)));	// +3 lifts the curse
			Assert.Equal(3, sword.Performance);
			Assert.False(sword.IsCursed);
			sword.Performance = sword.ItemData.Limit;
			Assert.False(onSword.Execute(new FunctionInfo(FunctionType.BuildupSword, 1)));	// not past the limit
			ItemWand wand = (ItemWand)ItemFactory.Create(ItemType.Wand, 0);
			int charges = wand.Quantity;
			Assert.True(new FunctionForItem(player, "scroll", wand).Execute(new FunctionInfo(FunctionType.StickIncrease, 5)));
			Assert.Equal(charges + 5, wand.Quantity);	// adds to the charges left

			otherData.MaxHP = 30; otherData.HP = 20;
			ItemFactory.Create(ItemType.Drug, 0).Hit(player, other);	// a thrown drug works on whom it hits (HpUp 25)
			Assert.Equal(30, otherData.HP);
			ItemFactory.Create(ItemType.Scroll, 0).Hit(player, other);	// a thrown scroll only hurts
			Assert.True(otherData.HP < 30);
		}

		[Fact]
		public void BagRulesForPickupAndLoading()
		{
			PlayerCharacter player = NewPlayer(out PlayerData data);
			ItemArrow stack = (ItemArrow)ItemFactory.Create(ItemType.Arrow, 1), more = (ItemArrow)stack.Clone();
			stack.Quantity = 90; more.Quantity = 20;
			Assert.True(player.Status.AddItem(stack));
			Assert.True(player.Status.AddItem(more));
			Assert.Equal(new[] { 99, 11 }, data.Items.Select(i => (int)((ItemArrow)i).Quantity));	// 99 a stack
			while (data.Items.Count < 21) Assert.True(player.Status.AddItem(ItemFactory.Create(ItemType.Drug, 0)));
			Assert.False(player.Status.AddItem(ItemFactory.Create(ItemType.Drug, 0)));	// the bag holds 21
			more = (ItemArrow)stack.Clone();
			more.Quantity = 5;
			Assert.True(player.Status.AddItem(more));	// arrows still go onto a stack
			Assert.Equal(16, ((ItemArrow)data.Items[1]).Quantity);

			var saved = new System.IO.MemoryStream();
			new PlayerData(data).Serialize(saved);	// nothing worn
			player.Status.GetItem(0).Equip(player, true);
			saved.Position = 0;
			data.Deserialize(saved);
			Assert.Null(data.Arrow);	// loading keeps no slot of the data it replaces

			data.Gold = 5;
			ItemObject money = new ItemObject(ItemFactory.Create(ItemType.Money, 120), null);
			Assert.False(money.OnStep(player, true));	// not while dashing
			Assert.True(money.OnStep(player, false));
			Assert.Equal(125, data.Gold);
			Assert.False(money.IsValid);
		}
	}
}

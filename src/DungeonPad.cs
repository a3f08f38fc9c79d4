/*
 * Replays a recorded list of dungeon actions by writing synthetic button states into a VirtualPad,
 * one step per Update. SetPlayer and SetActionList must be called before replay starts. Each
 * replay Update clears the pad, then either presses one pending follow-up button or dequeues the
 * next action. A dequeued action is turned into direction and button presses, or applied straight
 * to the player for shop and trade steps. When both queues run dry, IsEnd is set. The remaining
 * methods translate between recorded types and menu actions and total the jewel cost of shop
 * purchases.
 */
using System.Collections.Generic;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    public class DungeonPad
    {   
		public VirtualPad VirtualPad { get; protected set; }
		public DungeonData.Action Action { get; protected set; }
		public bool IsEnd { get; protected set; }

		private DungeonPlayerCharacter _player;
		private Queue<DungeonData.Action> _actionList;
		
		public DungeonPad(VirtualPad pad)
		{
			this.VirtualPad = pad;
			IsEnd = true;
		}
		
		public void SetActionList(IEnumerable<DungeonData.Action> list)
		{
			_actionList = new Queue<DungeonData.Action>();
			foreach (DungeonData.Action action in list) _actionList.Enqueue(action);
			IsEnd = false;
		}

		public void SetPlayer(DungeonPlayerCharacter player)
		{
			_player = player;
		}

		/// <summary>
		/// Holds a button for the following frame. Attack, Shoot and Search turn the player on one
		/// Update, and the button is pressed on the next.
		/// </summary>
		private Queue<VButton> _inputList = new Queue<VButton>();
		public bool Update(bool isReplay)
		{
			var chapmanEnd = false;
			if (isReplay)
			{
				// All four states are cleared so that the game sees only the replayed input.
				VirtualPad.Trig.Clear();
				VirtualPad.Scan.Clear();
				VirtualPad.Repeat.Clear();
				VirtualPad.Free.Clear();

				if (0 < _inputList.Count)
				{
					VirtualPad.Trig.Set(_inputList.Peek());
					VirtualPad.Scan.Set(_inputList.Dequeue());
					// A follow-up frame returns without touching Action, which still holds the
					// action that queued the button.
					return false;
				}

				if (0 < _actionList.Count)
				{
					var action = _actionList.Dequeue();
					switch(action.type)
					{
					case DungeonData.ActionType.Attack:
						_player.TurnAround((Direction)action.param1);
						_inputList.Enqueue(VButton.Attack);
						break;

					case DungeonData.ActionType.Shoot:
						_player.TurnAround((Direction)action.param1);
						_inputList.Enqueue(VButton.Shoot);
						break;

					case DungeonData.ActionType.Move:
						SetButton((Direction)action.param1, false);
						break;

					case DungeonData.ActionType.Dash:
						SetButton((Direction)action.param1, false);
						VirtualPad.Trig.Set(VButton.Dash);
						VirtualPad.Scan.Set(VButton.Dash);
						break;

					case DungeonData.ActionType.Turn:
						// A non-negative param2 faces the direction through input held with Fix;
						// otherwise the player is turned directly, with no input.
						if (0 <= action.param2)
						{
							SetButton((Direction)action.param1, true);
						}
						else _player.TurnAround((Direction)action.param1);
						break;

					case DungeonData.ActionType.Search:
						_player.TurnAround((Direction)action.param1);
						_inputList.Enqueue(VButton.Search);
						break;

					case DungeonData.ActionType.Wait:
						// Wait is replayed as Attack and Dash pressed together.
						VirtualPad.Trig.Set(VButton.Attack);
						VirtualPad.Scan.Set(VButton.Attack);
						VirtualPad.Trig.Set(VButton.Dash);
						VirtualPad.Scan.Set(VButton.Dash);
						break;

					case DungeonData.ActionType.BuyShop:
						// ショップで購入
						var item = ItemFactory.Create((ItemType)action.param1, (int)action.param2);
						_player.Status.AddItem(item);
						_player.IdentifyItemName(item);
						break;

					case DungeonData.ActionType.BuyChapman:
					case DungeonData.ActionType.SellChapman:
						// NPCとの取引
						if (action.type == DungeonData.ActionType.BuyChapman)
						{
							// The character in front is the seller. The first of its items
							// matching the bought type and ID is removed, and the player pays
							// SalePrice. With nobody in front, nothing happens.
							var npc = _player.FrontCharacter;
							if (npc != null)
							{
								item = ItemFactory.Create((ItemType)action.param1, (int)action.param2);
								_player.Status.AddItem(item);
								_player.IdentifyItemName(item);

								var num = npc.Status.ItemNum;
								for(int i=0;i<num; i++)
								{
									var giveItem = npc.Status.GetItem(i);
									if (giveItem.Type == item.Type && giveItem.ID == item.ID)
									{
										npc.LoseItem(giveItem);
										break;
									}
								}
								_player.Status.Gold -= item.SalePrice;
							}
						}
						else
						{
							// param1 is an index into the player's inventory, and the sale earns
							// PurchasePrice.
							item = _player.Status.GetItem(action.param1);
							_player.LoseItem(item);
							_player.Status.Gold += item.PurchasePrice;
						}
						break;

					case DungeonData.ActionType.EndChapman:
						{
							var npc = _player.FrontCharacter;
							// Turns the trading character to face the player; the true return
							// tells the caller the trade is over.
							if (npc != null) npc.SetDirection(DungeonCharacter.NormalizeStepToDirection(_player.Pos - npc.Pos));
							chapmanEnd = true;
						}
						break;

					case DungeonData.ActionType.Sort:
						_player.PlayerData.SortItem();
						break;

					case DungeonData.ActionType.Use:
					case DungeonData.ActionType.Put:
					case DungeonData.ActionType.Throw:
					case DungeonData.ActionType.Equip:
					case DungeonData.ActionType.EquipOff:
					case DungeonData.ActionType.Exchange:
					case DungeonData.ActionType.Pickup:
					case DungeonData.ActionType.ShootMenu:
						// Only opens the menu; the chosen command and its parameters are read back
						// through GetMenuAction.
						VirtualPad.Trig.Set(VButton.Menu);
						break;
					}
					Action = action;
				}
				else
				{
					// Type -1 marks the end of replay.
					Action = new DungeonData.Action((DungeonData.ActionType)(-1), 0);
					IsEnd = true;
				}
			}
			return chapmanEnd;
		}

		public MenuWindow.ActionData GetMenuAction()
		{
			var ret = new MenuWindow.ActionData();
			var action = Action;
			switch(action.type)
			{
			case DungeonData.ActionType.Use: ret.action = MenuWindow.Action.Use; break;
			case DungeonData.ActionType.Throw: ret.action = MenuWindow.Action.Throw; break;
			case DungeonData.ActionType.Put: ret.action = MenuWindow.Action.Put; break;
			case DungeonData.ActionType.ShootMenu: ret.action = MenuWindow.Action.Shoot; break;
			case DungeonData.ActionType.Exchange: ret.action = MenuWindow.Action.Exchange; break;
			case DungeonData.ActionType.Pickup: ret.action = MenuWindow.Action.Pickup; break;
			case DungeonData.ActionType.Equip: ret.action = MenuWindow.Action.Equip; break;
			case DungeonData.ActionType.EquipOff: ret.action = MenuWindow.Action.EquipOff; break;
			}

			ret.param1 = action.param1;
			ret.param2 = action.param2;
			return ret;
		}
		public DungeonData.ActionType GetActionType(MenuWindow.Action action)
		{
			// A menu action with no matching case stays -1.
			var ret = (DungeonData.ActionType)(-1);
			switch(action)
			{
			case MenuWindow.Action.Use: ret = DungeonData.ActionType.Use; break;
			case MenuWindow.Action.Throw: ret = DungeonData.ActionType.Throw; break;
			case MenuWindow.Action.Put: ret = DungeonData.ActionType.Put; break;
			case MenuWindow.Action.Pickup: ret = DungeonData.ActionType.Pickup; break;
			case MenuWindow.Action.Shoot: ret = DungeonData.ActionType.ShootMenu; break;
			case MenuWindow.Action.Equip: ret = DungeonData.ActionType.Equip; break;
			case MenuWindow.Action.EquipOff: ret = DungeonData.ActionType.EquipOff; break;
			case MenuWindow.Action.Exchange: ret = DungeonData.ActionType.Exchange; break;
			}
			return ret;
		}

		public int GetTurnbackJewel(IEnumerable<DungeonData.Action> list)
		{
			var ret = 0;
			rDatabase<JewelShopData> db = null;
			foreach (var action in list)
			{
				switch(action.type)
				{
				case DungeonData.ActionType.BuyShop:
					// The jewel table is loaded on the first BuyShop only, and it is unloaded
					// after the loop.
					if (db == null)
					{
						db = new rDatabase<JewelShopData>(JewelShopData.CreateDB);
		                var r = rResourceManager.I.Get<rResourceFile>((int)ResourceID.JewelShop_tbl, "Common", "Dungeon");
		                db.LoadDataSync(r);
		                rResourceManager.I.Free<rResourceFile>((int)ResourceID.JewelShop_tbl, "Common", "Dungeon");
					}
					var data = System.Array.Find(db.DB, d => (int)d.Type == action.param1 && d.ID == action.param2);
					ret += data.Jewel;
					break;
				}
			}
			if (db != null) db.UnloadData();
			return ret;
		}

		private IEnumerable<VButton> GetButton(Direction dir)
		{
			// Diagonals yield two buttons, vertical first; for example, UpLeft yields Up, then
			// Left.
			if (dir == Direction.Down || dir == Direction.DownLeft || dir == Direction.DownRight) yield return VButton.Down;
			else if (dir == Direction.Up || dir == Direction.UpLeft || dir == Direction.UpRight) yield return VButton.Up;

			if (dir == Direction.Left || dir == Direction.UpLeft || dir == Direction.DownLeft) yield return VButton.Left;
			else if (dir == Direction.Right || dir == Direction.UpRight || dir == Direction.DownRight) yield return VButton.Right;
		}

		private void SetButton(Direction dir, bool fix)
		{
			foreach(var vb in GetButton(dir))
			{
				VirtualPad.Trig.Set(vb);
				VirtualPad.Scan.Set(vb);
			}
			if (fix)
			{
				VirtualPad.Trig.Set(VButton.Fix);
				VirtualPad.Scan.Set(VButton.Fix);
			}
		}
	}
}

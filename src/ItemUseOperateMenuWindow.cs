/*
 * Builds the action menu for one inventory item and turns the chosen entry into a
 * MenuWindow.Action, with ItemNo naming a second item when one is needed. Create starts from the
 * item's own options, adds a naming entry for unidentified items, swaps Put for Exchange when
 * something lies underfoot, and keeps only equip entries plus PutAway when use is not allowed.
 * Choosing Name opens a keyboard dialog that Update polls. Choosing an option for a target item
 * opens a second list of the character's items together with an explain window. Update reads the
 * pick from that list, or restores the action menu when the list closes. IsSelected signals the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Alvanix;
using Alvanix.rLib;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;

using JaldaVel.Data;

namespace JaldaVel
{
	public class ItemUseOperateMenuWindow : ItemOperateMenuWindowBase
	{
		/// <summary>
		/// Holds the TextC of each menu row, so row n and _texts[n] always match. SelectOperate
		/// dispatches on this array.
		/// </summary>
		private TextC[] _texts;
		private SimpleTextMenu _targetMenu;
		private rKeyboard _dialog;
		private ItemExplainMenuWindow _explainWindow;

		/// <summary>
		/// When false, Create keeps only the Equip, EquipOff and PutAway entries.
		/// </summary>
		private bool _canUse;

		public MenuWindow.Action Action { get; protected set; }
		public int ItemNo { get; protected set; }
		/// <summary>
		/// Must be set before Create. It blocks the Put-to-Exchange swap and enables the
		/// full-inventory check on row 0.
		/// </summary>
		public bool IsFootItem { get; set; }

		public ItemUseOperateMenuWindow(CharacterBase chara, bool canUse)
			: base(chara)
		{
			_canUse = canUse;
		}

		~ItemUseOperateMenuWindow()
		{
			Dispose();
		}

		public override void Dispose()
		{
			if (null != _targetMenu)
			{
				_targetMenu.Dispose();
				_targetMenu = null;

				// The target list and its explain window are created and discarded together, so
				// both are freed under the same check.
				_explainWindow.Dispose();
				_explainWindow = null;
			}

			base.Dispose();
		}

		public override bool Create()
		{
			// asset生成
			_menu = new SimpleTextMenu();

			_texts = Item.GetUseOpetion(Character);

			if (Character is DungeonPlayerCharacter &&
				!(Character as DungeonPlayerCharacter).PlayerData.IsIdentifiedItem(Item.Type, Item.ID))
			{
				// アイテムの名前付けは使用時にしかできない
				Array.Resize<TextC>(ref _texts, _texts.Length + 1);
				_texts[_texts.Length - 1] = TextC.MenuItem_Name;
			}


			// 足元にアイテムがあるときは「交換」にする
			if (!IsFootItem && null != Character.FootObject)
			{
				// Only the first Put entry is replaced.
				for (int i = 0; i < _texts.Length; i++)
				{
					if (TextC.MenuItem_Put == _texts[i])
					{
						_texts[i] = TextC.MenuItem_Exchange;
						break;
					}
				}
			}

			// 使用不可のときは「装備」しか表示しない
			if (!_canUse)
			{
				List<TextC> texts = new List<TextC>(_texts);
				// Keeps only the equip entries and then appends PutAway. For example, {Use, Throw,
				// Equip, Put} becomes {Equip, PutAway}.
				texts.RemoveAll(delegate(TextC t) { return t != TextC.MenuItem_Equip && t != TextC.MenuItem_EquipOff; });
				texts.Add(TextC.MenuItem_PutAway);

				_texts = texts.ToArray();
			}

			string[] contents = new string[_texts.Length];
			for (int i = 0; i < _texts.Length; i++)
			{
				contents[i] = GameMain.I.TextManager.GetText(_texts[i]);
			}

			Create(contents);

			// 足元にある & 所持品数が最大
			if (IsFootItem && Character.Status.ItemNum >= 21 &&
				Item.Type != ItemType.Money &&
				Item.Type != ItemType.FoodStuff)
			{
				// Disables only row 0 when the item lies underfoot and the character holds 21 or
				// more items, unless the item is money or foodstuff.
				_menu.SetUsable(0, false);
			}

			// 恐怖時は置く・捨てる・渡す・ネーム付け・装備・外すを使用不可にする
			if (Character.Status.IsFear)
			{
				// The loop disables each row of the menu, whatever its action.
				for (int i = 0; i < _menu.ItemNum; i++)
				{
					_menu.SetUsable(i, false);
				}
			}

			return true;
		}

		public override void Update(float dlt)
		{
			base.Update(dlt);

			// 名前付け
			if (null == _targetMenu)
			{
				// While no target list is open, a missing dialog is treated as Sleeping, so
				// nothing happens.
				switch ((null != _dialog) ? _dialog.State : rDialogState.Sleeping)
				{
					case rDialogState.Sleeping:
						break;

					case rDialogState.Active:
						break;

					case rDialogState.Completed:

						// The name is applied only when the result is 0, the character is a player
						// and the text is not empty. It is cut to at most 8 characters, so a
						// 12-character entry keeps its first 8.
						if ((0 == _dialog.Result) &&
							(Character is DungeonPlayerCharacter) && (0 < _dialog.Text.Length))
						{
							string name = _dialog.Text.Substring(0, Math.Min(_dialog.Text.Length, 8));

							(Character as DungeonPlayerCharacter).NameItem(Item, name);
						}

						_dialog.Dispose();
						_dialog = null;

						// Whatever the dialog's outcome, the whole action menu closes afterwards.
						Close();
						break;
				}
			}
			else
			{
				_targetMenu.Update(dlt);


				// The explain text follows the cursor each frame. SetItem returns early while the
				// item stays the same.
				_explainWindow.SetItem(Character.Status.GetItem(_targetMenu.CursorNo));
				_explainWindow.Update(dlt);

				if (_targetMenu.IsSelected)
				{
					// The row index equals the inventory index, because the list was built from
					// GetItem(0) to GetItem(ItemNum - 1).
					ItemNo = _targetMenu.SelectNo;
					IsSelected = true;
				}
				else if (false == _targetMenu.IsOpen)
				{
					// Backing out of the target list discards it and returns focus to the action
					// menu. Action stays Use, but IsSelected is not set.
					_targetMenu.Dispose();
					_targetMenu = null;

					_explainWindow.Dispose();
					_explainWindow = null;

					_menu.IsFocus = true;
					if (null != ItemMenu)
					{
						ItemMenu.IsVisible = true;
					}
				}
			}
		}

		public override void Render()
		{
			base.Render();

			// 対象を選ぶメニューの描画
			if (null != _targetMenu)
			{
				_targetMenu.Render();
				_explainWindow.Render();
			}
		}

		protected override void SelectOperate(int no)
		{
			if (_menu.IsSelected)
			{
				// -1 means no second item. The target-item branch below overwrites it.
				ItemNo = -1;

				TextC text = _texts[no];
				switch (text)
				{
					case TextC.MenuItem_Pickup:
						Action = MenuWindow.Action.Pickup;
						IsSelected = true;
						break;

					case TextC.MenuItem_Throw:
						Action = MenuWindow.Action.Throw;
						IsSelected = true;
						break;

					case TextC.MenuItem_Put:
						Action = MenuWindow.Action.Put;
						IsSelected = true;
						break;

					case TextC.MenuItem_Shot:
						Action = MenuWindow.Action.Shoot;
						IsSelected = true;
						break;

					case TextC.MenuItem_Exchange:
						Action = MenuWindow.Action.Exchange;
						IsSelected = true;
						break;

					case TextC.MenuItem_Name:
						_dialog = new rKeyboard();
						_dialog.Text = "";
						_dialog.Open();

						_menu.Reset();
						break;

					case TextC.MenuItem_Equip:
						Action = MenuWindow.Action.Equip;
						IsSelected = true;
						break;

					case TextC.MenuItem_EquipOff:
						Action = MenuWindow.Action.EquipOff;
						IsSelected = true;
						break;

					case TextC.MenuItem_PutAway:
						Action = MenuWindow.Action.PutAway;
						IsSelected = true;
						break;

					// Any entry not matched above ends as Use. For a target item, the caller waits
					// for a pick in the target list; otherwise the entry is selected at once.
					default:
						if (Item.IsTargetItem)
						{
							ItemNo = 0;

							_targetMenu = new SimpleTextMenu();

							String[] itemtext = new String[Character.Status.ItemNum];
							for (int i = 0; i < Character.Status.ItemNum; i++)
							{
								itemtext[i] = GetDisplayName(Character.Status.GetItem(i));
							}

							_targetMenu.Initialize(1, 7, new rRect(236, 100, 400, -1), rAnchor.At.CenterMiddle,
								true, itemtext
								);
							_targetMenu.Create();
							_targetMenu.Open();

							// Colors are set only after Create and Open, once the list rows exist.
							for (int i = 0; i < Character.Status.ItemNum; i++)
							{
								SetDisplayColor(i);
							}

							_menu.IsFocus = false;
							_menu.Reset();

							if (null != ItemMenu)
							{
								ItemMenu.IsVisible = false;
							}

							_explainWindow = new ItemExplainMenuWindow(Character);
							_explainWindow.Create();
							_explainWindow.Open();
						}
						else
						{
							IsSelected = true;
						}

						Action = MenuWindow.Action.Use;
						break;
				}
			}
		}

		private string GetDisplayName(IItem item)
		{
			if (item == Character.Status.Sword ||
				item == Character.Status.Shield ||
				item == Character.Status.Ring ||
				item == Character.Status.Arrow
			   )
			{
				// An equipped item gets an "E" prefix, and any other item gets two spaces so the
				// names line up.
				return "E" + item.CatalogName;
			}
			return "  " + item.CatalogName;
		}

		private void SetDisplayColor(int idx)
		{
			IItem item = Character.Status.GetItem(idx);

			// The unknown color takes precedence over the coating color.
			_targetMenu.SetTextColor(idx, item.IsUnknown(Character) ? Def.MenuItemUnknownColor :
				(item.IsCoating ? Def.MenuItemCoatingColor : Def.MenuTextColor));
		}
	}
}

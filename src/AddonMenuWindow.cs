/*
 * Shows a two-entry add-on menu that leads either to a purchase shop fed by the purchase manager
 * or to a jewel-priced item shop built from the jewel shop table. Update runs it as a per-frame
 * state machine. From Top, a selection starts an asynchronous load and moves to a Prepare state.
 * When loading finishes, the top window closes, a shop menu is created and opened, and the state
 * becomes Shop or GemShop. When that shop menu reports closed, it is disposed and the top window
 * reopens. Open switches the status panel to jewel display and Close switches it back to gold.
 */
using System;
using System.Collections.Generic;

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
	public class AddonMenuWindow : IMenuWindow
	{
		/// <summary>
		/// Dispose frees every resource obtained through this tag.
		/// </summary>
		private rResourceTag _resTag = new rResourceTag("Addon");

		enum State
		{
			Top,
			Shop,
			PrepareGemShop,
			PrepareItemShop,
			GemShop,
		}

		private State _state;
		private CharacterBase _owner;
		private SimpleTextMenu _window;

		/// <summary>
		/// Stays true while a shop submenu or a load is in progress even though the top window is
		/// closed, because the state is then not Top.
		/// </summary>
		public bool IsOpen { get { return (null != _window && (_window.IsOpen || _state != State.Top)); } }

		static readonly rRect MENU_RECT = new rRect(236, 100, -1, 30);

		private rDatabase<JewelShopData> _jewelShopDB = new rDatabase<JewelShopData>(JewelShopData.CreateDB);
		private IMenuWindow _shopMenu;

		public AddonMenuWindow(MenuWindow menu)
		{
			_owner = menu.Owner;
		}

		public AddonMenuWindow(CharacterBase owner)
		{
			_owner = owner;
		}

		~AddonMenuWindow()
		{
			Dispose();
		}

		public void Dispose()
		{
			if (null != _window)
			{
				_window.Dispose();
				_window = null;
			}

			if (null != _shopMenu)
			{
				_shopMenu.Dispose();
				_shopMenu = null;
			}

			_resTag.Free();
		}

		public bool Create()
		{
			_window = new SimpleTextMenu();
			_window.Initialize(1, -1, MENU_RECT, rAnchor.At.CenterMiddle,
				new TextC[] { TextC.Menu_Addon_001, TextC.Menu_Addon_002 });

			bool ret = _window.Create();
			_window.IsFocus = true;
			_window.IsSelectVisible = true;

			return ret;
		}

		/// <summary>
		/// Records whether Open had to turn the status panel on, so that Close hides it only when
		/// this window was the one that showed it.
		/// </summary>
		bool _isStatusVisible = false;

		public bool Open()
		{
			if (null == _window)
			{
				return false;
			}

			if (false == GameMain.I.UIPannel.IsStatusVisible)
			{
				GameMain.I.UIPannel.IsStatusVisible = true;
				_isStatusVisible = true;
			}

			GameMain.I.UIPannel.SetJewel();

			return _window.Open();
		}

		public bool Close()
		{
			if (null == _window)
			{
				return true;
			}

			if (_isStatusVisible)
			{
				GameMain.I.UIPannel.IsStatusVisible = false;
			}

			GameMain.I.UIPannel.SetGold();
			GameMain.I.UIPannel.Gold = _owner.Status.Gold;

			return _window.Close();
		}

		public void Update(float dlt)
		{
			if (null == _window)
			{
				return;
			}

			_window.Update(dlt);

			switch (_state)
			{
				case State.Top:
					if (_window.IsSelected)
					{
						// The two entries are told apart by comparing the displayed text with the
						// first entry's text rather than by index, so any other selection goes to
						// the item shop.
						if (_window.GetText(_window.SelectNo) == GameMain.I.TextManager.GetText(TextC.Menu_Addon_001))
						{
							_state = State.PrepareGemShop;

							GameMain.I.PurchaseManager.Reset();
							GameMain.I.PurchaseManager.GetAllItemInfo();

							_window.Reset();
						}
						else
						{
							_state = State.PrepareItemShop;

							rResourceFile file = _resTag.Get<rResourceFile>((int)ResourceID.JewelShop_tbl, "Common");
							_jewelShopDB.LoadData(file);

						}
					}

					// Once the top window is no longer open while still in Top, Close restores the
					// gold display and, if Open showed it, hides the status panel.
					if (false == _window.IsOpen)
					{
						Close();
					}

					break;

				case State.PrepareGemShop:
					// Polled every frame. On error the manager is reset and control returns to Top
					// without opening a shop.
					if (false == GameMain.I.PurchaseManager.IsBusy)
					{
						if (GameMain.I.PurchaseManager.IsError)
						{
							// エラー時
							GameMain.I.PurchaseManager.Reset();
							_state = State.Top;
						}
						else
						{
							_state = State.GemShop;

							var list = GameMain.I.PurchaseManager.GetItemList();

							_shopMenu = new PurchaseShopMenu(list, _owner);
							_window.Close();
							_shopMenu.Create();
							_shopMenu.Open();
						}
					}
					break;

				case State.PrepareItemShop:
					if (false == _jewelShopDB.IsLoading)
					{
						// Items and prices are converted row by row from the same table, so entry
						// i of both arrays describes table row i.
						IEnumerable<IItem> itemlist = Array.ConvertAll<JewelShopData, IItem>(_jewelShopDB.DB,
							delegate(JewelShopData data) { return ItemFactory.Create(data.Type, (int)data.ID); });

						short[] pricelist = Array.ConvertAll<JewelShopData, short>(_jewelShopDB.DB, delegate(JewelShopData data) { return data.Jewel; });

						_shopMenu = new ShopMenu(itemlist, pricelist, StorageExtendJewelData.sData, _owner);

						// The table is freed and unloaded right after the arrays are built, so the
						// shop menu keeps only the converted items and prices.
						_resTag.Free<rResourceFile>((int)ResourceID.JewelShop_tbl, "Common");
						_jewelShopDB.UnloadData();

						_window.Close();
						_shopMenu.Create();
						_shopMenu.Open();
						_state = State.Shop;
					}
					break;

				case State.Shop:
				case State.GemShop:
					// Both shop kinds share this return path: the finished submenu is disposed and
					// the top window is opened again.
					if (false == _shopMenu.IsOpen)
					{
						_state = State.Top;
						_shopMenu.Dispose();
						_shopMenu = null;
						_window.Open(-1);
					}
					break;
			}

			// ジュエルの同期は必ずしておく事
			GameMain.I.UIPannel.Jewel = GameMain.I.GameData.User.Jewel;
		}

		public void Render()
		{
			if (null == _window)
			{
				return;
			}

			_window.Render();
		}

	}
}

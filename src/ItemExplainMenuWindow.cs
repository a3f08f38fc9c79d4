/*
 * Wraps a one-line, unfocused text window that shows a description. The text is the item's explain
 * text, an unknown-item text for unidentified items, an empty text for money, or any text a caller
 * supplies. Create must run before Open, Close or the Set methods, because these use the window
 * without a null check.
 */
using System;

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
	public class ItemExplainMenuWindow : IMenuWindow
	{
		static readonly rRect USE_MENU_ITEM_RECT = new rRect(180, 360, 600, 140);

		private SimpleTextMenu _menu;
		private CharacterBase _owner;

		/// <summary>
		/// Set by SetItem. Both SetItemText overloads reset it to null.
		/// </summary>
		public IItem Item { get; protected set; }

		public bool IsOpen { get { return _menu.IsOpen; } }
		public bool IsVisible { get { return _menu.IsVisible; } set { _menu.IsVisible = value; } }
		public bool IsSelected { get { return _menu.IsSelected; } }
		public MenuWindow.Action Action { get; protected set; }


		public ItemExplainMenuWindow(CharacterBase owner)
		{
			_owner = owner;
		}

		~ItemExplainMenuWindow()
		{
			Dispose();
		}

		public void Dispose()
		{
			if (null != _menu)
			{
				_menu.Dispose();
				_menu = null;
			}

			Item = null;
		}

		public bool Create()
		{
			_menu = new SimpleTextMenu();
			_menu.Initialize(1, 1, USE_MENU_ITEM_RECT, rAnchor.At.CenterMiddle,
							   new string[]{""});
			_menu.Create();
			_menu.IsSelectVisible = false;
			_menu.IsFocus = false;

			return true;
		}

		public bool Open()
		{
			return _menu.Open();
		}

		public bool Close()
		{
			return _menu.Close();
		}

		public void SetItem(IItem item)
		{
			// Returns early when the same item is set again, so callers can set it every frame
			// without rebuilding the text.
			if (Item == item)
			{
				return;
			}

			Item = item;

			// A null item leaves the previous text on screen while Item becomes null.
			if (null != item)
			{
				if (item.Type != ItemType.Money)
				{
					// Identification is checked against the owner given to the constructor, so
					// item text needs a real owner. BoardMenuWindow passes null and only uses
					// SetItemText.
					if (item.IsIdentified(_owner))
					{
						_menu.SetText(0, item.CommonData.Explain);
					}
					else
					{
						_menu.SetText(0, TextC.UnknownExplain);
					}
				}
				else
				{
					_menu.SetText(0, "");
				}
			}
		}

		public void SetItemText(TextC text)
		{
			Item = null;
			_menu.SetText(0, text);
		}

		public void SetItemText(string text)
		{
			Item = null;
			_menu.SetText(0, text);
		}

		public void Update(float dlt)
		{
			if (null == _menu)
			{
				return;
			}

			_menu.Update(dlt);
		}

		public void Render()
		{
			if (null == _menu)
			{
				return;
			}

			_menu.Render();
		}

	}
}

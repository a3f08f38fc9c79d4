/*
 * A two-entry menu that does not act on the choice itself but reports it to the owning MenuWindow.
 * The first entry writes a Save action into the root menu's Result, and any other entry writes
 * Retire. Both set param1 to 0.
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
	public class BreakMenuWindow : IMenuWindow
	{
		static readonly rRect MENU_RECT = new rRect(236, 100, -1, 30);

		private MenuWindow _rootMenu;
		private SimpleTextMenu _window;

		/// <summary>
		/// Has no state of its own, so it counts as open exactly while the list window is open.
		/// </summary>
		public bool IsOpen { get { return (null != _window && _window.IsOpen); } }

		public BreakMenuWindow(MenuWindow menu)
		{
			_rootMenu = menu;
		}

		~BreakMenuWindow()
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
		}

		public bool Create()
		{
			_window = new SimpleTextMenu();
			_window.Initialize(1, -1, MENU_RECT, rAnchor.At.CenterMiddle,
				new TextC[] { TextC.Menu_Break_001, TextC.Menu_Break_002 });

			bool ret = _window.Create();
			_window.IsFocus = true;
			_window.IsSelectVisible = true;

			return ret;
		}

		public bool Open()
		{
			if (null == _window)
			{
				return false;
			}

			return _window.Open();
		}

		public bool Close()
		{
			if (null == _window)
			{
				return true;
			}

			return _window.Close();
		}

		public void Update(float dlt)
		{
			if (null == _window)
			{
				return;
			}

			_window.Update(dlt);


			// Result is rewritten on every frame in which IsSelected holds. Nothing here clears
			// the selection or closes the window; the root menu acts on Result.
			if (_window.IsSelected)
			{
				if (0 == _window.SelectNo)
				{
					_rootMenu.Result.action = MenuWindow.Action.Save;
					_rootMenu.Result.param1 = 0;
				}
				else
				{
					_rootMenu.Result.action = MenuWindow.Action.Retire;
					_rootMenu.Result.param1 = 0;
				}
			}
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

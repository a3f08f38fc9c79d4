/*
 * Pages through up to ten help texts in a single-column text window, one entry per page. The
 * Decide button advances the page, and on the last page it disposes the window, which ends the
 * help screen.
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
	public class HelpMenuWindow : IMenuWindow
	{
		private MenuWindow _rootMenu;
		private SimpleTextMenu _window;

		public bool IsOpen { get { return (null != _window && _window.IsOpen); } }

		public HelpMenuWindow(MenuWindow menu)
		{
			_rootMenu = menu;
		}

		~HelpMenuWindow()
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

			List<string> list = new List<string>();
			// 記号で空白に置き換える
			for (int i = 0, len = 10; i < len; i++)
			{
				string text = GameMain.I.TextManager.GetText((TextC)((int)TextC.HelpText_001 + i));
				if (false == string.IsNullOrEmpty(text) && 1 < text.Length)
				{
					list.Add(text.Replace("@", " "));
				}
			}

			_window.Initialize(1, 1, new rRect(236, 50, -1, 450), rAnchor.At.CenterMiddle, true,
							   list.ToArray());


			bool ret = _window.Create();
			_window.IsFocus = true;
			// The cursor is hidden because the entries serve as pages rather than choices.
			_window.IsSelectVisible = false;

			list = null;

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

			
			// 次ページ
			if (GameMain.I.VirtualPad.Trig.Check(VButton.Decide))
			{
				// On the last page, Dispose sets _window to null. IsOpen then turns false, and
				// later Update and Render calls return early.
				if (_window.PageNo == _window.PageNum - 1)
				{
					// やめる
					Dispose();
					GameMain.I.SoundManager.LoadAndPlay(Sound.Def.Cancel, false);
				}
				else
				{
					_window.PageNo = _window.PageNo + 1;
					GameMain.I.SoundManager.LoadAndPlay(Sound.Def.Page, false);
				}
			}
			else
			{
				// The window's own update runs only on frames without Decide, so Decide is never
				// also handled by the window.
				_window.Update(dlt);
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

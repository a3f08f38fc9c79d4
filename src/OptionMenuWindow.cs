/*
 * Edits seven option rows, each a SelectableText tied to one row of a list window. The rows are
 * indexed by the constants BGM to Costume, whose order must match Menu_Option_001 to 007. Create
 * loads the current option values into the selectors, Update advances a row's choice when it is
 * selected and applies BGM and SE at once, and Close writes all choices back to GameData.Option.
 * Dispose calls Close first, so disposing also saves. A non-default choice in illustration mode or
 * costume forces the other back to 0.
 */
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
	public class OptionMenuWindow : IMenuWindow
	{
		static readonly rRect MENU_RECT = new rRect(236, 100, -1, 30);

		private const int BGM = 0;
		private const int SE = 1;
		private const int StepAttack = 2;
		private const int StepMove = 3;
		private const int BattleView = 4;
		private const int Illust = 5;
		private const int Costume = 6;
		/// <summary>
		/// Number of rows and of SelectableText entries.
		/// </summary>
		private const int MAX = 7;

		private MenuWindow _rootMenu;
		private SimpleTextMenu _window;
		private SelectableText[] _selects;

		public bool IsOpen { get { return (null != _window && _window.IsOpen); } }

		public OptionMenuWindow(MenuWindow menu)
		{
			_rootMenu = menu;
		}

		~OptionMenuWindow()
		{
			Dispose();
		}

		public void Dispose()
		{
			Close();

			if (null != _window)
			{
				_window.Dispose();
				_window = null;
			}

			if (null != _selects)
			{
				foreach (var s in _selects)
				{
					s.Dispose();
				}
				_selects = null;
			}
		}

		public bool Create()
		{
			iCutSpriteData cursor = GameMain.I.UISprite.GetData((int)CommonUICut.LeftPage);

			_window = new SimpleTextMenu();
			_window.Initialize(1, -1, MENU_RECT, rAnchor.At.CenterMiddle,
				new TextC[] { TextC.Menu_Option_001, TextC.Menu_Option_002, TextC.Menu_Option_003, TextC.Menu_Option_004, TextC.Menu_Option_005, TextC.Menu_Option_006, TextC.Menu_Option_007 });
			// Padding shifts the text right by the width of the LeftPage cut sprite, and the
			// cursor is pulled back by the same width.
			_window.Padding = new rVector2(cursor.Width, 0);
			_window.CursorAdjust = new rVector2(-cursor.Width, 0);

			bool ret = _window.Create();
			_window.IsFocus = true;
			_window.IsSelectVisible = true;

			_selects = new SelectableText[MAX];
			for (int i = 0; i < _selects.Length; i++)
			{
				_selects[i] = new SelectableText(_window, i, GameMain.I.TextManager.GetText((TextC)((int)TextC.Menu_Option_001 + i)));
			}

			if (GameMain.I.GameData.User.UnlockIllustTouch == false)
			{
				// While illustration touch is locked, choice 1 shows the secret text instead of
				// its label.
				_selects[Illust].SetText(1, GameMain.I.TextManager.GetText(TextC.Menu_Option_IllustTouchSecret));
			}

			// Costume choices 0 to 2 are checked one by one, and each locked one shows the secret
			// text.
			for(int i = 0; i < 3; i++)
			{
				_selects[Costume].SetText(i, GameMain.I.GameData.User.UnlockCostume[i] ? _selects[Costume].GetText(i) : GameMain.I.TextManager.GetText(TextC.Menu_Option_CostumeSecret));
			}

			// Boolean options map true to choice 0 and false to choice 1. Enum options use their
			// integer value.
			_selects[BGM].SelectNo = GameMain.I.GameData.Option.Bgm ? 0 : 1;
			_selects[SE].SelectNo = GameMain.I.GameData.Option.Se ? 0 : 1;
			_selects[StepAttack].SelectNo = GameMain.I.GameData.Option.StepAttack ? 0 : 1;
			_selects[BattleView].SelectNo = (int)GameMain.I.GameData.Option.BattleViewMode;
			_selects[StepMove].SelectNo = GameMain.I.GameData.Option.StepMove ? 0 : 1;
			_selects[Illust].SelectNo = GameMain.I.GameData.Option.IsCusual ? 0 : 1;
			_selects[Costume].SelectNo = (int)GameMain.I.GameData.Option.Cosutume;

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

			GameMain.I.GameData.Option.Bgm = (_selects[BGM].SelectNo == 0);
			GameMain.I.GameData.Option.Se = (_selects[SE].SelectNo == 0);
			GameMain.I.GameData.Option.StepAttack = (_selects[StepAttack].SelectNo == 0);
			GameMain.I.GameData.Option.StepMove = (_selects[StepMove].SelectNo == 0);
			GameMain.I.GameData.Option.BattleViewMode = (OptionData.BattleView)_selects[BattleView].SelectNo;
			
			// Illustration mode is saved only while it is unlocked, and the bust-up cache is
			// cleared only when the value actually changes.
			if (GameMain.I.GameData.User.UnlockIllustTouch)
			{
				if ((GameMain.I.GameData.Option.IsCusual ? 0 : 1) != _selects[Illust].SelectNo)
				{
					GameMain.I.GameData.Option.IsCusual = (_selects[Illust].SelectNo == 0);
					GameMain.I.ScriptManager.BustupManager.ClearResource();		// キャッシュ再作成
				}
			}

			// The costume is saved only if the chosen one is unlocked and differs from the stored
			// one. For example, if the stored costume is 0 and the locked choice 2 is selected,
			// nothing changes.
			if ((GameMain.I.GameData.User.UnlockCostume[_selects[Costume].SelectNo]) && (int)GameMain.I.GameData.Option.Cosutume != _selects[Costume].SelectNo)
			{
				GameMain.I.GameData.Option.Cosutume = (CostumeType)_selects[Costume].SelectNo;
				_rootMenu.Owner.CharacterRenderer.SetCostume();
				GameMain.I.ScriptManager.BustupManager.ClearResource();		// キャッシュ再作成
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

			foreach (var s in _selects)
			{
				s.Update(dlt);
			}
			
			if (_window.CursorNo == BGM)
			{
				// BGM and SE are written on every frame the cursor rests on their row, so a toggle
				// takes effect before Close.
				GameMain.I.GameData.Option.Bgm = (_selects[_window.CursorNo].SelectNo == 0); 
			}
			if (_window.CursorNo == SE)
			{
				GameMain.I.GameData.Option.Se = (_selects[_window.CursorNo].SelectNo == 0);
			}

			if (_window.CursorNo == Illust)
			{
				// While illustration touch is unlocked, a non-zero illustration choice resets the
				// costume choice to 0.
				if (GameMain.I.GameData.User.UnlockIllustTouch && _selects[Illust].SelectNo != 0)
				{
					_selects[Costume].SelectNo = 0;
				}
			}

			if (_window.CursorNo == Costume)
			{
				// An unlocked non-zero costume forces the illustration choice back to 0, which
				// Close stores as IsCusual true.
				if ((0 != _selects[Costume].SelectNo) && GameMain.I.GameData.User.UnlockCostume[_selects[Costume].SelectNo])
				{
					_selects[Illust].SelectNo = 0;
				}
			}

			if (_window.IsSelected)
			{
				// Selecting a row passes its current choice plus one to ChangeSelect instead of
				// closing the menu. The list window is then reset.
				_selects[_window.CursorNo].ChangeSelect(_selects[_window.CursorNo].SelectNo + 1);

				_window.Reset();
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

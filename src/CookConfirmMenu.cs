/*
 * Shows a one-line confirmation for a special recipe (its icon, name, icon entry 27 and Jewel
 * value) above a yes/no branch, and reports the answer through IsDecided. Create must run before
 * Open. ExplainWindow must be assigned before Open, because Open writes its three lines. Update
 * closes the menu as soon as the branch has any selection, and IsDecided is true only when that
 * selection is index 0. IsSuccess is always true here.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;

using rUI = Sce.PlayStation.HighLevel.UI;

using Alvanix.rLib;

using JaldaVel.Data;


namespace JaldaVel
{
	/// <summary>
	/// 料理メニューウィンドウ
	/// </summary>
	public class CookConfirmMenu : ICookingMenu
	{
		/// <summary>
		/// メニューが開いているかどうか
		/// </summary>
		public bool IsOpen { get { return _branch.IsOpen; } }
		/// <summary>
		/// メニューが決定したかどうか
		/// </summary>
		public bool IsDecided { get { return _branch.IsSelected && _branch.SelectNo == 0; } }
		/// <summary>
		/// 料理に成功したかどうか
		/// </summary>
		public bool IsSuccess { get { return true; } }

		/// <summary>
		/// 説明窓
		/// </summary>
		public SimpleTextMenu ExplainWindow { get; set; }

		private SimpleTextMenu _window = new SimpleTextMenu();
		/// <summary>
		/// Built during field initialization, so GameMain.I.TextManager must already be usable when
		/// the menu is constructed; IsOpen reports this branch's state, not the text window's.
		/// </summary>
		private BranchMenu _branch = new BranchMenu(GameMain.I.TextManager.GetText(TextC.System_YesNo));
		private SpecialRecipeData _recipe;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CookConfirmMenu(SpecialRecipeData recipe)
		{
			_recipe = recipe;
		}

		/// <summary>
		/// デストラクタ
		/// </summary>
		~CookConfirmMenu()
		{
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public void Dispose()
		{
			_window.Dispose();
			_branch.Dispose();
		}

		/// <summary>
		/// 作成
		/// </summary>
		public bool Create()
		{
			// Arguments fill the format text in order: recipe icon character, localized name,
			// character of icon entry 27, Jewel value; SpecialRecipeList.GetListText builds the
			// same line.
			String text = String.Format(GameMain.I.TextManager.GetText(TextEC.CookSpecialList), UIIconType.sData[(int)_recipe.Icon].IconCharacter, GameMain.I.TextManager.GetText(_recipe.Name), UIIconType.sData[27].IconCharacter, _recipe.Jewel);
			_window.Initialize(1, 1, new rRect(480, 100, -1, -1), rAnchor.At.CT, false, new String[] { text });
			_window.Create();

			return true;
		}

		/// <summary>
		/// メニューを開く
		/// </summary>
		/// <returns>true：正常に開いた</returns>
		public bool Open()
		{
			if (IsOpen == true)
			{
				return true;
			}
			_window.Open();
			_window.IsFocus = false;
			_branch.Open(0, true, true);
			ExplainWindow.SetText(0, TextEC.CookCheck_001);
			ExplainWindow.SetText(1, "");
			ExplainWindow.SetText(2, "");

			return true;
		}

		/// <summary>
		/// メニューを閉じる
		/// </summary>
		/// <returns>true：正常に閉じた</returns>
		public bool Close()
		{
			if (IsOpen == false)
			{
				return true;
			}
			_window.Close();
			_branch.Close();

			return true;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Update(float delta)
		{
			_window.Update(delta);
			// Any answer closes the menu, including "no"; the caller tells them apart through
			// IsDecided.
			if (_branch.IsSelected)
			{
				this.Close();
			}
		}

		/// <summary>
		/// 描画
		/// </summary>
		public void Render()
		{
			if (IsOpen == false)
			{
				return;
			}
			// Only the text window is drawn here.
			_window.Render();
		}
	}
}

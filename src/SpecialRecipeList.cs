/*
 * Supplies RecipeListBase with the special recipe list: row text, three explanation lines, the
 * recipe behind a row, and whether a row can be chosen. A row is usable only when the user's
 * jewels cover its Jewel cost. The list length is the length of the array given to the
 * constructor.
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
	/// 特殊料理リスト表示クラス
	/// </summary>
	public class SpecialRecipeList : RecipeListBase
	{
		/// <summary>
		/// フォーカス可能なリスト数
		/// </summary>
		protected override int ListNum
		{
			get { return _list.Length; }
		}
		/// <summary>
		/// リスト枠の大きさ
		/// </summary>
		protected override int ListWidth
		{
			get { return -1; }
		}

		private SpecialRecipeData[] _list;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="spRecipe">特殊料理</param>
		public SpecialRecipeList(SpecialRecipeData[] spRecipe)
		{
			_list = spRecipe;
		}

		/// <summary>
		/// 指定番目のレシピデータを返す
		/// </summary>
		/// <param name="no">参照番号</param>
		/// <returns>指定の番号のレシピデータ</returns>
		protected override IRecipeData GetItemNo(int no)
		{
			return _list[no];
		}

		/// <summary>
		/// メニュー名を取得する
		/// </summary>
		/// <param name="no">リスト番号</param>
		/// <returns>No番のメニュー名</returns>
		protected override String GetListText(int no)
		{
			SpecialRecipeData data = _list[no];
			// Same format and arguments as the line in CookConfirmMenu.Create, so the list row and
			// the confirmation read alike.
			String text = String.Format(GameMain.I.TextManager.GetText(TextEC.CookSpecialList), UIIconType.sData[(int)data.Icon].IconCharacter, GameMain.I.TextManager.GetText(data.Name), UIIconType.sData[27].IconCharacter, data.Jewel);
			return text;
		}

		/// <summary>
		/// メニューの説明を取得する
		/// </summary>
		/// <param name="no">リスト番号</param>
		/// <returns>No番の説明</returns>
		protected override String[] GetExplainText(int no)
		{
			SpecialRecipeData data = _list[no];
			String[] outputs = new String[3];
			CookFuncType funcType = data.Function[0].Type;
			outputs[0] = GameMain.I.TextManager.GetText(data.Explain);
			if (funcType == CookFuncType.None)
			{
				outputs[1] = GameMain.I.TextManager.GetText(TextEC.CookExp, data.Exp);
				outputs[2] = " ";
			}
			else
			{
				int param = (int)(data.Function[0].Param);
				// The effect text id uses the same offset as CookResultMenu: type value n maps to
				// RecipeFunction_002 + (n - 1).
				outputs[1] = GameMain.I.TextManager.GetText(TextEC.RecipeFunction_002 + ((int)funcType - 1), param);
				outputs[2] = GameMain.I.TextManager.GetText(TextEC.CookExp, data.Exp);
			}
			return outputs;
		}

		/// <summary>
		/// 選択可能かどうか返す
		/// </summary>
		/// <param name="no">リスト番号</param>
		/// <returns>選択可能ならtrue</returns>
		protected override bool GetUsable(int no)
		{
			SpecialRecipeData data = _list[no];
			// An equal amount is enough: a cost of 5 with 5 jewels is usable.
			return data.Jewel <= (GameMain.I.GameData.User.Jewel);
		}
	}
}

namespace JaldaVel.Data 
{
	// --------------------------------------------------------------------------
	/// <summary>
	/// レシピデータのインターフェース
	/// </summary>
	// --------------------------------------------------------------------------
	public interface IRecipeData
	{
		/// <summary>
		/// 名称
		/// </summary>
		TextEC Name { get; set; }

		/// <summary>
		/// アイコンの種類
		/// </summary>
		IconType Icon { get; set; }

		/// <summary>
		/// 調理種別
		/// </summary>
		CookMethodType Method { get; set; }

		/// <summary>
		/// 説明文
		/// </summary>
		TextEC Explain { get; set; }

		/// <summary>
		/// 効果一覧
		/// </summary>
		RecipeFunctionData[] Function { get; set; }

		/// <summary>
		/// 経験値
		/// </summary>
		short Exp { get; set; }

		/// <summary>
		/// 見つかる条件フラグ
		/// </summary>
		ScenarioLabel AppearFlag { get; set; }
	};
}

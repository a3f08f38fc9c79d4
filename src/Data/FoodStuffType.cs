namespace JaldaVel.Data
{
	/// <summary>
	/// 食材の種類
	/// </summary>
	public enum FoodStuffType
	{
		/// <summary>
		/// Max is 9, the type count. IconType and IconSymbolCut list types in the same order but at
		/// other offsets.
		/// </summary>
		Flavor,						//調味料
		Vegetable,					//野菜
		Fruit,						//果物
		Mushrooms,					//きのこ
		Cereal,						//穀物
		Dairy,						//乳製品
		Meet,						//肉
		Seafood,					//海の幸
		Etc,						//その他

		Max,
	}
}

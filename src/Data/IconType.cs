namespace JaldaVel.Data
{
	/// <summary>
	/// アイコンの種類
	/// </summary>
	public enum IconType
	{
		/// <summary>
		/// The first ten members line up with ItemType, Sword to Money, in both name and value, so
		/// casts between the two hold only for that range.
		/// </summary>
		Sword,					//剣
		Shield,					//盾
		Arrow,					//矢
		Ring,					//リング
		Wand,					//杖
		Scroll,					//巻物
		Drug,					//薬
		Food,					//食事
		FoodStuff,				//食材
		Money,					//金

		/// <summary>
		/// The workshop tool icons follow, starting at 10.
		/// </summary>
		Hand,					//料理する			制作場
		Knife,					//ナイフ				制作場
		Bowl,					//ボウル				制作場
		Blender,				//ブレンダー			制作場
		Crock,					//茹でる				制作場
		Pan,					//焼く					制作場
		Fryer,					//フライヤー			制作場

		/// <summary>
		/// The ingredient categories start at 17, offset from FoodStuffType.
		/// </summary>
		Flavor,					//調味料				食材
		Vegetable,				//野菜					食材
		Fruit,					//果物					食材
		Mushrooms,				//きのこ				食材
		Cereal,					//穀物					食材
		Dairy,					//乳製品				食材
		Meet,					//肉					食材
		Seafood,				//海の幸				食材
		Etc,					//その他				食材

		IconCrown,				//王冠					食材
		IconGem,                //宝石 宝箱
		Question,				//???					未実装

		Max,
	}
}

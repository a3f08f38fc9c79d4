namespace JaldaVel.Data
{
	/// <summary>
	/// アイテムの種類
	/// </summary>
	public enum ItemType
	{
		/// <summary>
		/// Values are positional, from Sword at 0 to Money at 9. IconType uses the same order for
		/// its first ten members.
		/// </summary>
		Sword,				//剣
		Shield,				//盾
		Arrow,				//矢
		Ring,				//リング
		Wand,				//杖
		Scroll,				//巻物
		Drug,				//薬
		Food,				//食事
		FoodStuff,			//食材
		Money,				//金

		Max,
	}
}

namespace JaldaVel.Data
{
	// ---------------------------------------------------------------
	/// <summary>
	/// アイテムデータのインターフェース
	/// </summary>
	// ---------------------------------------------------------------
	public interface IItemData
	{
		/// <summary>
		/// アイテムID
		/// </summary>
		short Id { get; set; }

		/// <summary>
		/// 名称
		/// </summary>
		TextC Name { get; set; }

		/// <summary>
		/// 種別
		/// </summary>
		ItemType Kind { get; set; }

		/// <summary>
		/// 売却値段
		/// </summary>
		int SalePrice { get; set; }

		/// <summary>
		/// 購入値段
		/// </summary>
		int PurchasePrice { get; set; }

		/// <summary>
		/// 説明文
		/// </summary>
		TextC Explain { get; set; }
	};
}

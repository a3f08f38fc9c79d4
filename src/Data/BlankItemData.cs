/*
 * Holds item fields as plain settable properties with no behaviour, so an empty IItemData value
 * can be built and filled freely.
 */
using JaldaVel.Sound ;


namespace JaldaVel.Data
{
	/// <summary>
	/// 壺に入れた時用空データ
	/// </summary>
	public struct BlankItemData : IItemData
	{
		public short Id { get; set; }
		public TextC Name { get; set; }
		public ItemType Kind { get; set; }
		public TextC Explain { get; set; }
		public int SalePrice { get; set; }
		public int PurchasePrice { get; set; }
	}
}

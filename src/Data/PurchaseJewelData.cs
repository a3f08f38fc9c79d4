/*
 * Lists seven purchasable jewel packs as fixed pairs of jewel amount and product label, ordered
 * from 100 jewels up to 5000.
 */
using Sce.PlayStation.Core;
using Alvanix.rLib;

namespace JaldaVel.Data
{
	/// <summary>データ：課金宝石</summary>
	public struct PurchaseJewelData
	{
		public int		Jewel{ get; set;}	/// <summary>宝石量</summary>
		public string	ProductLabel{ get; set; }	/// <summary>課金コード</summary>

		/// <summary>
		/// Amounts rise with the label number: JWL001 gives 100 jewels and JWL007 gives 5000. Only
		/// the array reference is readonly.
		/// </summary>
		public static readonly PurchaseJewelData[] sData = new PurchaseJewelData[7]{
			new PurchaseJewelData(){ Jewel = 100,		ProductLabel = "JWL001" },
			new PurchaseJewelData(){ Jewel = 250,		ProductLabel = "JWL002" },
			new PurchaseJewelData(){ Jewel = 500,		ProductLabel = "JWL003" },
			new PurchaseJewelData(){ Jewel = 1000,		ProductLabel = "JWL004" },
			new PurchaseJewelData(){ Jewel = 1500,		ProductLabel = "JWL005" },
			new PurchaseJewelData(){ Jewel = 3000,		ProductLabel = "JWL006" },
			new PurchaseJewelData(){ Jewel = 5000,		ProductLabel = "JWL007" },
		};

	}
}

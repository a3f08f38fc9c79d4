/*
 * Defines seven fixed storage-expansion entries, each pairing a capacity amount with a jewel price
 * and a TextC name key.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.UI;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel.Data
{
	/// <summary>
	/// データ：倉庫の容量拡張（宝石）
	/// </summary>
	public struct StorageExtendJewelData
	{
		/// <summary>
		/// Every entry in sData has the value 7.
		/// </summary>
		public short	Capacity{ get; set; }
		public short	Jewel{ get; set; }
		public TextC	Name{ get; set; }

		/// <summary>配列データ定義</summary>
		public static readonly StorageExtendJewelData[] sData = new StorageExtendJewelData[7]{
			new StorageExtendJewelData(){ Capacity = 7, Jewel = 25, Name = TextC.StorageExtendJewel_001 },
			new StorageExtendJewelData(){ Capacity = 7, Jewel = 50, Name = TextC.StorageExtendJewel_002 },
			new StorageExtendJewelData(){ Capacity = 7, Jewel = 50, Name = TextC.StorageExtendJewel_003 },
			new StorageExtendJewelData(){ Capacity = 7, Jewel = 50, Name = TextC.StorageExtendJewel_004 },
			new StorageExtendJewelData(){ Capacity = 7, Jewel = 50, Name = TextC.StorageExtendJewel_005 },
			new StorageExtendJewelData(){ Capacity = 7, Jewel = 50, Name = TextC.StorageExtendJewel_006 },
			new StorageExtendJewelData(){ Capacity = 7, Jewel = 50, Name = TextC.StorageExtendJewel_007 },
		};
	}
}

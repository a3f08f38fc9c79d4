/*
 * Parses a binary jewel-shop table from an rDataBuffer into an array of entries, each an item
 * type, an item ID and a jewel price.
 */
using System;
using Sce.PlayStation.Core;
using Alvanix.rLib;
namespace JaldaVel.Data
{
	/// <summary>データ：宝石ショップ情報</summary>
	public struct JewelShopData
	{
		public ItemType	Type{ get; set; }		/// <summary>タイプ</summary>
		public short	ID{ get; set; }		/// <summary>種類</summary>
		public short	Jewel{ get; set; }		/// <summary>値段</summary>

		public static JewelShopData[] CreateDB(rDataBuffer data){
			rBytesConverter bytesConverter = new rBytesConverter(data);
			// Moves past the leading header so the next read is the record count.
			bytesConverter.Seek(4);


			// A count of zero yields an empty array, and a negative count makes the array
			// allocation throw.
			int count = bytesConverter.ToInt32();

			JewelShopData[] datas = new JewelShopData[ count ];

			for( int i=0;i<count; i++){
				datas[i].Type		= (ItemType)bytesConverter.ToInt32();
				datas[i].ID		= bytesConverter.ToInt16();
				datas[i].Jewel	= bytesConverter.ToInt16();
			}

			return datas;
		}
	}
}

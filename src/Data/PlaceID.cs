namespace JaldaVel.Data
{
	/// <summary>
	/// 遷移対象ID
	/// </summary>
	public enum PlaceID
	{
		/// <summary>
		/// Values are explicit and have gaps, so Max is 15, not a count. Don't use it to size dense
		/// arrays.
		/// </summary>
		TownMain = 1,		//街の中心（おたから屋・道具屋・ギルド）
		TownPub = 3,		//つまみぐい亭（お酒・食事）
		TownGuild = 4,		//冒険者ギルド（エリア選択・秘境詳細）
		TownShop = 6,		//石亭（料理人登録・食材保管庫・料理用ユニット装着）
		TownHouse1 = 7,		//コピ主邸（装備密林・資料室）

		TRN_11F = 10,		//港街カサメル11F ad-3

		/// <summary>
		/// The two floors of each area use consecutive values.
		/// </summary>
		Laby_33F = 11,		//魔導8 33F ad-2
			
		Laby_100F = 12,		//魔導8 100F ad-2


		Abis_33F = 13,		//謎の空間8 33F ad-1

		Abis_100F = 14,		//謎の空間8 100F ad-1

		Max,
	}
}

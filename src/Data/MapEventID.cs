namespace JaldaVel.Data
{
	/// <summary>
	/// マップ上のイベントID
	/// </summary>
	public enum MapEventID
	{
		/// <summary>
		/// Numbered from zero, so each ID's value follows its list position, not its name suffix.
		/// </summary>
		MapEvent_000 = 0,			//テレビ
		MapEvent_001,				//テレビ小
		MapEvent_002,				//町に戻る
		MapEvent_003,				//モブ人
		MapEvent_004,				//男性
		MapEvent_005,				//女性
		MapEvent_006,				//公式ページ
		MapEvent_007,				//ツイッターページ
		MapEvent_008,				//ブログページ
		MapEvent_009,				//ブログページ
		MapEvent_010,				//石画像
		MapEvent_012,				//オブジェ
		MapEvent_013,				//宝箱
		MapEvent_014,				//封印場所
		MapEvent_015,				//ガーディアン
		MapEvent_016,				//禁断場１

		/// <summary>
		/// Max equals the number of map events listed.
		/// </summary>
		Max,
	}
}

namespace JaldaVel.Data
{
	/// <summary>
	/// マップID
	/// </summary>
	public enum MapID
	{
		//非戦闘フィールド
		Map_001,					//ワールドマップ
		/// <summary>
		/// Max is 4, the number of maps.
		/// </summary>
		Map_002,
		Map_003,
		Map_004,

		Max,
	}
}

namespace JaldaVel.Data
{
	/// <summary>
	/// コスチュームタイプの種類
	/// </summary>
	public enum CostumeType
	{
		/// <summary>
		/// Normal is zero, the default costume.
		/// </summary>
		Normal,					//ノーマル
		Bunny,					//バニー
		Suit,					//スーツ

		Max,
	}
}

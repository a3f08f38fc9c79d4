namespace JaldaVel.Data
{
	/// <summary>
	/// 組み合わせの種類
	/// </summary>
	public enum Combination
	{
		/// <summary>
		/// Max follows the last pattern, so it equals the number of patterns.
		/// </summary>
		All,						//全パターン
		Random,						//ランダムにパターン

		Max,
	}
}

namespace JaldaVel.Data
{
	/// <summary>
	/// イラストタッチの種類
	/// </summary>
	public enum IllustTouch
	{
		/// <summary>
		/// Casual is zero, the default.
		/// </summary>
		Casual,						//カジュアル
		Classic,					//クラシック

		Max,
	}
}

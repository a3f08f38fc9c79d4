namespace JaldaVel.Data
{
	/// <summary>
	/// 言語の種類
	/// </summary>
	public enum Language
	{
		/// <summary>
		/// Japanese is zero, the default language.
		/// </summary>
		Japanese,					//日本語
		English,					//英語

		Max,
	}
}

namespace JaldaVel.Data
{
	/// <summary>
	/// 調理方法の種類
	/// </summary>
	public enum CookMethodType
	{
		/// <summary>
		/// Easy is zero, the default method.
		/// </summary>
		Easy,						// てきとー
		Boil,						// 茹でる
		Broil,						// 焼く
		Fry,						// 揚げる
		Special,

		/// <summary>
		/// Max equals 5, the method count.
		/// </summary>
		Max,
	}
}

namespace JaldaVel.Data
{
	/// <summary>
	/// 敵の種族を表したID
	/// </summary>
	public enum FamilyType
	{
		/// <summary>
		/// Normal is zero, the default family.
		/// </summary>
		Normal,						//通常
		Undead,						//アンデッド
		Devil,						//悪魔
		Material,					//無機物
		Dragon,						//龍

		Max,
	}
}

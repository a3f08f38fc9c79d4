namespace JaldaVel.Data
{
	/// <summary>
	/// 状態異常の種類を示したID
	/// </summary>
	public enum ConditionType
	{
		/// <summary>
		/// Max equals the number of conditions, 13.
		/// </summary>
		Poison,						//毒
		Sleep,						//睡眠
		Confusion,					//混乱
		Trip,						//転倒
		Blind,						//盲目
		Seal,						//封印
		Fear,						//恐怖
		Forgetting,					//記憶喪失
		Fast,						//加速
		Slow,						//減速
		Bind,						//束縛
		Invisible,					//透明
		Hungry,						//飢餓

		Max,
	}
}

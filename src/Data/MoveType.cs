namespace JaldaVel.Data
{
	/// <summary>
	/// 移動可能なタイプ
	/// </summary>
	public enum MoveType
	{
		/// <summary>
		/// Land is zero, the default movement type.
		/// </summary>
		Land,				//地上
		Fly,				//飛行
		Through,			//透過
		Water,				//水上
		Amphibious,			//対応

		Max,
	}
}

namespace JaldaVel.Data
{
	//<summary>
	//フィールドアニメの表示タイプなどを示すID
	//</summary>
	public enum FieldAnimeID
	{
		/// <summary>
		/// Default is zero.
		/// </summary>
		Default,
		FieldChara,
		StandChara,

		Max,
	}
}

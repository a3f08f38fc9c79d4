namespace JaldaVel.Data
{
	/// <summary>
	/// イベントの起動タイミング
	/// </summary>
	public enum EventTiming
	{
		/// <summary>
		/// Start is zero, the default timing.
		/// </summary>
		Start,				//スタート時に起動するイベント
		Exit,				//フィールド出発時に起動するイベント
		Middle,				//中間に起動するイベント

		Max,
	}
}

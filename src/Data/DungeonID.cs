namespace JaldaVel.Data
{
	/// <summary>
	/// ダンジョンID
	/// </summary>
	public enum DungeonID
	{
		/// <summary>
		/// Max is 3, the number of dungeons.
		/// </summary>
		Dungeon_001,					//汎用ダンジョン(入口)
		Dungeon_002,					//汎用ダンジョン(中)
		Dungeon_003,					//汎用ダンジョン(出口)

		Max,
	}
}

/*
 * Numbers the cuts on a dungeon map from Stair at 0; Hole1 through RustGus5 keep the same order as
 * in IconSymbolCut.
 */
namespace JaldaVel.Data
{
	/// <summary>
	/// ダンジョンマップ上のカットID
	/// </summary>
	public enum DungeonMapCut
	{
		Stair,
		Hole1,
		Hole2,
		Hole3,
		Hole4,
		Rust,
		Sleep,
		Trip,
		Poizon,
		Warp,

		// ここからマップエフェクト
		Damage,						
		Alarm1,
		Alarm2,
		Barrier1,
		Barrier2,
		Barrier3,
		Barrier4,

		/// <summary>
		/// Each gas kind takes five consecutive values, 17 to 36 in all.
		/// </summary>
		PoizonGus1,
		PoizonGus2,
		PoizonGus3,
		PoizonGus4,
		PoizonGus5,

		SleepGus1,
		SleepGus2,
		SleepGus3,
		SleepGus4,
		SleepGus5,

		TripGus1,
		TripGus2,
		TripGus3,
		TripGus4,
		TripGus5,

		RustGus1,
		RustGus2,
		RustGus3,
		RustGus4,
		RustGus5,

		Max,
	}
}

/*
 * Fixed screen coordinates for the status readouts and the bad-condition display, plus enums for
 * item use targets and trophies.
 */
namespace JaldaVel.Data
{
	public struct UIPanelDesign
	{
		public const int StatusPosY = 15;
		public const int StatusFloorPosX = 200;
		public const int StatusLevelPosX = 380;
		public const int StatusHpPosX = 570;
		public const int StatusGoldPosX = 740;

		public const int BadConditionPosX = 170;
		public const int BadConditionPosY = 80;
		public const int BadConditionDistance = 40;
	}

	public enum UseTargetType
	{
		None,
		User,
		All,
		Forward,
		Neighbor,
		Item,

		/// <summary>
		/// Max follows the last real member with no explicit values, so it equals six, the count of
		/// targets above it.
		/// </summary>
		Max,
	};

	public enum TrophyAbis
	{
		Trophy_001,
		Trophy_002,
		Trophy_003,
		Trophy_004,
		Trophy_005,
		Trophy_006,
		Trophy_007,
		Trophy_008,
		Trophy_009,
		Trophy_010,
		Trophy_011,
		Trophy_012,
		Trophy_013,
		Trophy_014,
		Trophy_015,
		Trophy_016,
		Trophy_017,
		Trophy_018,
		Trophy_019,
		Trophy_020,

		/// <summary>
		/// Max equals 20, the number of trophy entries.
		/// </summary>
		Max,
	}
}

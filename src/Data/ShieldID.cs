/*
 * Numbers ten shield IDs from 0 to 9, with Max at 10.
 */
namespace JaldaVel.Data
{
	public enum ShieldID
	{
		Shield_001 = 0,
		Shield_002,
		Shield_003,
		Shield_004,
		Shield_005,
		Shield_006,
		Shield_007,
		Shield_008,
		Shield_009,
		Shield_010,
		Max,
	};
}

/*
 * Numbers the scroll IDs from 0 and the skill types from None at 0, and each list ends with Max.
 */
namespace JaldaVel.Data
{
	public enum ScrollID
	{
		Scroll_001 = 0,
		Scroll_002,
		Scroll_003,					// 2
		Scroll_004,
		Scroll_005,
		Scroll_006,
		Scroll_007,
		Scroll_008,
		Scroll_009,
		Scroll_010,
		Scroll_011,
		Scroll_012,
		Scroll_013,
		Scroll_014,					// 13
		Scroll_015,
		Scroll_016,
		Scroll_017,
		Scroll_018,
		Scroll_019,
		Scroll_020,
		Scroll_021,
		/// <summary>
		/// Max is 21, one past Scroll_021 at 20.
		/// </summary>
		Max,						
	};

	public enum SkillType
	{
		None				= 0,
		SleepGas,			// 1
		LongRange,		
		LongCutter,
		Escape,
		LevelDown,		// 5
		StrengthDown,
		StrengthLose,
		StealIMoney,
		StealItem,
		ConfusionEyes,// 10
		FireBreath,
		ForgetLight,
		RandomLose,
		RandomEyes,
		/// <summary>
		/// Max is 15, since the fourteen skills after None run from 1 to 14.
		/// </summary>
		Max,
	};
}

namespace JaldaVel.Data
{
	/// <summary>
	/// 食材種類のID
	/// </summary>
	public enum FoodStuffID
	{
		/// <summary>
		/// FoodStuff_001 is 0, so an ID is one less than its number suffix. For example,
		/// FoodStuff_060 is 59. Max is 60, the ingredient count. Appending keeps existing IDs
		/// stable, while inserting shifts them.
		/// </summary>
		FoodStuff_001,				//食材001
		FoodStuff_002,				//食材002
		FoodStuff_003,				//食材003
		FoodStuff_004,				//食材004
		FoodStuff_005,				//食材005
		FoodStuff_006,              //食材006
		FoodStuff_007,              //食材007
		FoodStuff_008,              //食材008
		FoodStuff_009,              //食材009
		FoodStuff_010,              //食材010
		FoodStuff_011,              //食材011
		FoodStuff_012,              //食材012
		FoodStuff_013,              //食材013
		FoodStuff_014,              //食材014
		FoodStuff_015,              //食材015
		FoodStuff_016,              //食材016
		FoodStuff_017,              //食材017
		FoodStuff_018,              //食材018
		FoodStuff_019,              //食材019
		FoodStuff_020,              //食材020
		FoodStuff_021,              //食材021
		FoodStuff_022,              //食材022
		FoodStuff_023,              //食材023
		FoodStuff_024,              //食材024
		FoodStuff_025,              //食材025
		FoodStuff_026,              //食材026
		FoodStuff_027,              //食材027
		FoodStuff_028,              //食材028
		FoodStuff_029,              //食材029
		FoodStuff_030,              //食材030
		FoodStuff_031,              //食材031
		FoodStuff_032,              //食材032
		FoodStuff_033,              //食材033
		FoodStuff_034,              //食材034
		FoodStuff_035,              //食材035
		FoodStuff_036,              //食材036
		FoodStuff_037,              //食材037
		FoodStuff_038,              //食材038
		FoodStuff_039,              //食材039
		FoodStuff_040,              //食材040
		FoodStuff_041,              //食材041
		FoodStuff_042,              //食材042
		FoodStuff_043,              //食材043
		FoodStuff_044,              //食材044
		FoodStuff_045,              //食材045
		FoodStuff_046,              //食材046
		FoodStuff_047,              //食材047
		FoodStuff_048,              //食材048
		FoodStuff_049,              //食材049
		FoodStuff_050,              //食材050
		FoodStuff_051,              //食材051
		FoodStuff_052,              //食材052
		FoodStuff_053,              //食材053
		FoodStuff_054,              //食材054
		FoodStuff_055,              //食材055
		FoodStuff_056,              //食材056
		FoodStuff_057,              //食材057
		FoodStuff_058,              //食材058
		FoodStuff_059,              //食材059
		FoodStuff_060,              //食材060

		Max,
	}
}

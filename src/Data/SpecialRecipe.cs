/*
 * Numbers the special recipes 0 to 13, Recipe_001 through Recipe_014, and Max takes the count, 14.
 */
namespace JaldaVel.Data
{
	public enum SpecialRecipe
	{
		Recipe_001 = 0,
		Recipe_002,
		Recipe_003,
		Recipe_004,
		Recipe_005,
		Recipe_006,
		Recipe_007,
		Recipe_008,
		Recipe_009,
		Recipe_010,
		Recipe_011,
		Recipe_012,
		Recipe_013,
		Recipe_014,			// ＋対応レシピ
		Max,
	};
}

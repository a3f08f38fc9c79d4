/*
 * Names the seven jingles; Max equals their count.
 */
namespace JaldaVel.Sound
{
	public enum JingleID
	{
		jin_lvup,
		jin_fan,
		jin_plus,
		jin_create,
		jin_miss,
		jin_win,
		jin_lose,

		Max,
	}
}

/*
 * Lists recipe effect kinds from None at 0; Max is 20 and counts None too.
 */
namespace JaldaVel.Data
{
	/// <summary>
	/// レシピの作用の種類
	/// </summary>
	public enum CookFuncType
	{
		None,
		AntiPoison,
		AntiSleep,
		AntiMindControll,
		AntiTrip,
		AntiDrain,
		Floating,
		Beacon,
		StrongStomach,
		StrengthPlus,
		SatietyPlus,
		SatietyOver,
		StrengthOver,
		ExpIncrease,
		PhoenixRandom,
		PhoenixHp1,
		PhoenixHp2,
		MaxHPPlus,
		HPOver,
		AntiBadStatus,

		Max,
	}
}

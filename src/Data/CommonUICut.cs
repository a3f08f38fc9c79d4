/*
 * Indexes the shared UI cuts by position from Rest = 0, so inserting or reordering an entry shifts
 * every later index.
 */
namespace JaldaVel.Data
{
	/// <summary>
	/// 共通UI用カットの並び順
	/// </summary>
	public enum CommonUICut
	{

		Rest = 0,
		AttackSearch,
		Shoot,
		StepPanel,
		TurnPanel,
		Board,
		Back,
		Menu,
		Level,
		HP,
		Gold,
		Jewel,
		Finger,
		FingerDark,
		LeftPage,
		RightPage,
		Turn,
		Move,
		Controller,
		WindowUL,
		WindowUC,
		WindowUR,
		WindowML,
		WindowMC,
		WindowMR,
		WindowBL,
		WindowBC,
		WindowBR,
		/// <summary>
		/// These eight entries, 28 to 35, do not follow ConditionType's order, which has Trip
		/// third.
		/// </summary>
		ConditionPoison,
		ConditionSleep,
		ConditionConfusion,
		ConditionSeal,
		ConditionFear,
		ConditionFast,
		ConditionSlow,
		ConditionHungry,
		Sort,
		HPFrame,
		HPBar,
		SideLeft,
		SideRight,
		TouchToStart,
		CopyRight,
		NameWindowL,
		NameWindowC,
		NameWindowR,
		RestE,
		AttackSearchE,

		/// <summary>
		/// Equals 48, the number of cuts.
		/// </summary>
		Max,
	}
}

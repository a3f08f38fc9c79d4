/*
 * Two enums number the scenario flags and the scenario labels. Each member after the first takes
 * the previous value plus one, and Max closes each list with a value equal to its entry count. The
 * first 29 flags, 0 through 28, share their numbers and most of their names with the labels, so
 * Flag_AbisCrown02 and Scenario_AbisCrown02 are both 28.
 */
using Sce.PlayStation.Core;

namespace JaldaVel.Data
{
	public enum ScenarioFlagID
	{
		FlagScenario = 0,
		Flag_Opening,
		Flag_Tutorial01,
		Flag_Tutorial02,
		Flag_Tutorial03,
		Flag_Tutorial04,
		Flag_GetLicense,
		Flag_Advice01,
		Flag_Advice02,
		Flag_Advice03,
		Flag_Advice04,
		Flag_Advice05,
		Flag_Advice06,
		Flag_001,
		Flag_002,
		Flag_003,
		Flag_004,
		Flag_005,
		Flag_006,
		Flag_007,
		Flag_008,
		/// <summary>
		/// Flag_GetCrown is 21, counting on from Flag_001 at 13.
		/// </summary>
		Flag_GetCrown,
		Flag_LabiEscape,
		Flag_GetSword01,
		Flag_GetSword02,
		Flag_AbisOpen,
		Flag_AbisEscape,
		Flag_AbisCrown01,
		Flag_AbisCrown02,
		FlagHoge,
		Flag_GoBar,				// 30
		Flag_Tomorrow,
		Flag_Supplies,
		Flag_TRN01,
		Flag_TRN02,
		Flag_TRN03,
		Flag_TRN04,
		Flag_Labi01,
		Flag_Labi02,
		Flag_Labi03,
		Flag_Labi04,			// 40
		Flag_Labi05,
		Flag_Labi06,
		Flag_Labi07,
		Flag_Labi08,
		Flag_Labi09,
		Flag_Labi10,
		Flag_Mofmof,						// 47
		GameSavings,						// 48. 収益
		GameDeepFloor,				// 49. 最深到達
		/// <summary>
		/// The three temporary flags take 50, 51 and 52.
		/// </summary>
		Temp1,									// Temp1〜Temp3とか
		Temp2,
		Temp3,
		/// <summary>
		/// Max is 53, one past Temp3 at 52, so it equals the number of flag entries.
		/// </summary>
		Max, 
	};

	public enum ScenarioLabel
	{
		Scenario_xxx = 0,
		Scenario_Opening,
		Scenario_Tutorial01,
		Scenario_Tutorial02,
		Scenario_Tutorial03,
		Scenario_Tutorial04,
		Scenario_GetLicense,
		Scenario_Advice01,
		Scenario_Advice02,
		Scenario_Advice03,
		Scenario_Advice04,
		Scenario_Advice05,
		Scenario_Advice06,
		Scenario_001,
		Scenario_002,
		Scenario_003,
		Scenario_004,
		Scenario_005,
		Scenario_006,
		Scenario_007,
		Scenario_008,
		Scenario_GetCrown,
		Scenario_LabyEscape,
		Scenario_GetSword01,
		Scenario_GetSword02,
		Scenario_AbisOpen,
		Scenario_AbisEscape,
		Scenario_AbisCrown01,
		Scenario_AbisCrown02,
		/// <summary>
		/// Max here is 29, one past Scenario_AbisCrown02 at 28.
		/// </summary>
		Max, 
	};


} // namespace

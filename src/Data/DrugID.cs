namespace JaldaVel.Data
{
	/// <summary>
	/// 薬品の種類を表すID
	/// </summary>
	public enum DrugID
	{
		/// <summary>
		/// Members number from zero, so Drug_001 is 0 and Drug_018 is 17. Max is 18, the drug
		/// count.
		/// </summary>
		Drug_001,							//薬001
		Drug_002,							//薬002
		Drug_003,							//薬003
		Drug_004,							//薬004
		Drug_005,							//薬005
		Drug_006,							//薬006
		Drug_007,							//薬007
		Drug_008,							//薬008
		Drug_009,							//薬009
		Drug_010,							//薬010
		Drug_011,							//薬011
		Drug_012,							//薬012
		Drug_013,							//薬013
		Drug_014,							//薬014
		Drug_015,							//薬015
		Drug_016,							//薬016
		Drug_017,							//薬017
		Drug_018,							//薬018

		Max,
	}
}

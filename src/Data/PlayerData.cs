namespace JaldaVel.Data
{
	/// <summary>
	/// 主人公データ
	/// </summary>
	public struct PlayerData
	{
		/// <summary>
		/// HP最大値
		/// </summary>
		public const int HpMax = 999;
		
		/// <summary>
		/// 腕力初期値
		/// </summary>
		public const int StrengthInit = 8;
		
		/// <summary>
		/// 腕力最大値
		/// </summary>
		public const int StrengthMax = 99;
		
		/// <summary>
		/// 満腹度初期値
		/// </summary>
		public const int SatietyInit = 100;

		/// <summary>
		/// 満腹度最大値
		/// </summary>
		public const int SatietyMax = 999;

		/// <summary>
		/// 闘気の最大値
		/// </summary>
		public const int StaminaMax = 999;

		/// <summary>
		/// レベルの最大値
		/// </summary>
		public const int LevelMax = 99;

		/// <summary>
		/// アイテム所持上限数
		/// </summary>
		public const int ItemStoreNum = 21;

		/// <summary>
		/// HPが自然回復する時間の値
		/// </summary>
		public const int NaturalHpRecoveryTurn = 10;

		/// <summary>
		/// 満腹度が自然減少する時間の値
		/// </summary>
		public const int NaturalSatietyDownTurn = 10;

		/// <summary>
		/// 街の倉庫に保管できる数
		/// </summary>
		public const int TownStorageNum = 100;

		/// <summary>
		/// 初期の当り石
		/// </summary>
		public const int InitJewel = 50;
	}
}

namespace JaldaVel.Data
{
	/// <summary>
	/// アイテムのデータ
	/// </summary>
	public struct ItemData
	{
		/// <summary>
		/// 矢の打ち手を持つ場合の余剰数
		/// </summary>
		public const int ArrowQuantity1 = 3;
		/// <summary>
		/// The extra arrow count grows with tier, from 3 at tier 1 up to 16 at tier 5.
		/// </summary>
		public const int ArrowQuantity2 = 5;
		public const int ArrowQuantity3 = 8;
		public const int ArrowQuantity4 = 12;
		public const int ArrowQuantity5 = 16;

		/// <summary>
		/// 杖にある残り回数
		/// </summary>
		public const int WandQuantity1 = 1;
		/// <summary>
		/// The uses left on a wand grow with tier, from 1 up to 10.
		/// </summary>
		public const int WandQuantity2 = 3;
		public const int WandQuantity3 = 5;
		public const int WandQuantity4 = 8;
		public const int WandQuantity5 = 10;

		/// <summary>
		/// 矢の所持上限数
		/// </summary>
		public const int ArrowMaxQuantity = 99;

		/// <summary>
		/// 杖の所持上限数
		/// </summary>
		public const int WandMaxQuantity = 99;

		/// <summary>
		/// 装備時のパフォーマンス上限
		/// </summary>
		public const int EquipPerformanceLimit = 99;
	}
}

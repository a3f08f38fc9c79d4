namespace JaldaVel.Data
{
	// ---------------------------------------------------------------
	/// <summary>
	/// 食材、アイテムが持つ機能のインターフェース
	/// </summary>
	// ---------------------------------------------------------------
	public interface IFunction
	{
		/// <summary>
		/// 機能が持つ種類(FunctionType)
		/// </summary>
		FunctionType Type { get; set; }
		
		/// <summary>
		/// 機能の効果を発動させるパラメーター
		/// </summary>
		short Param { get; set; }
	};
}

/*
 * Pairs an effect kind with its short parameter, both settable, for the IFunction effect handlers.
 */
namespace JaldaVel.Data
{
	/// <summary>
	/// 効果の種類とパラメータ
	/// </summary>
	public class FunctionInfo : IFunction
	{
		public FunctionInfo(FunctionType t, short p)
		{
			Type = t;
			Param = p;
		}
		public FunctionType Type { get; set; }
		public short Param { get; set; }
	}
}

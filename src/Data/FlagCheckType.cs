/*
 * Selects how a flag is compared, from True at 0 to NotEqual at 7.
 */
namespace JaldaVel.Data
{

	/// <summary>
	/// フラグチェックタイプ
	/// </summary>
	public enum FlagCheckType
	{
		True,
		False,
		Equal,
		Greater,
		GEqual,
		Less,
		LEqual,
		NotEqual,

		Max,
	}
}

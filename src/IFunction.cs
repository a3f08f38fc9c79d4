/*
 * Executes or checks a Data.IFunction effect, each returning a bool.
 */
namespace JaldaVel
{
	/// <summary>
	/// 機能(Data.IFunction)を実行するもの
	/// </summary>
	public interface IFunction
	{
		bool Execute(Data.IFunction effect);

		bool Check(Data.IFunction effect);
	}
}

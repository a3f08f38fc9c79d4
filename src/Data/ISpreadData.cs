/*
 * Exposes one read-only byte, Item, so implementers supply a value from 0 to 255.
 */
namespace JaldaVel.Data
{
	// ---------------------------------------------------------------
	/// <summary>
	/// 食材のバラエティーのインターフェース
	/// </summary>
	// ---------------------------------------------------------------
	public interface ISpreadData
	{
		byte Item { get; }
	}
}

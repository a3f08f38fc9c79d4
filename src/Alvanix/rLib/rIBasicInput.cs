using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// Menu navigation as an input device offers it: each test is a fresh press or a key-repeat tick.
	/// </summary>
	public interface rIBasicInput
	{
		bool IsUp();
		bool IsDown();
		bool IsLeft();
		bool IsRight();
		bool IsDecide();
		bool IsCancel();
	}
}

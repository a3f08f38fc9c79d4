using System;

namespace JaldaVel
{
	/// <summary>
	/// A menu window that a sub menu opened over it can hide and show again.
	/// </summary>
	public interface IVisibleMenuWindow : IMenuWindow
	{
		bool IsVisible { set; }
	}
}

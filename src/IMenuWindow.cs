using System;
using Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// A menu window: created once, then opened and closed; it is updated and drawn while open.
	/// </summary>
	public interface IMenuWindow : rIActor, rIRenderer, IDisposable
	{
		bool IsOpen { get; }
		bool Create();
		bool Open();
		bool Close();
	}
}

using System;
using Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// A dungeon layer drawn on the render stage (field, minimap); Create builds it for the floor.
	/// </summary>
	public interface IDungeonRenderer : rIRenderer, IDisposable
	{
		void Create();
	}
}

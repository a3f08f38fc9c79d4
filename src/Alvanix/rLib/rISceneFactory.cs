using System;

namespace Alvanix.rLib
{
	public interface rISceneFactory
	{
		/// <summary>The scene for sceneNo, or null for an unknown number.</summary>
		rIScene Create(int sceneNo);
	}
}

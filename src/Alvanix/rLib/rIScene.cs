using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// A scene run by rSceneManager.
	/// </summary>
	public interface rIScene
	{
		bool Update(float delta);
		bool Render();
		/// <summary>Starts the scene with the data handed to JumpScene (or its Backup, on ReturnScene).</summary>
		bool Load(object data);
		bool Unload();
		bool Puase();
		bool Restart();
		/// <summary>The data to Load the scene with when ReturnScene comes back to it (null for none).</summary>
		object Backup();
	}
}

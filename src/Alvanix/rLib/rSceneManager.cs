using System;
using System.Collections.Generic;

namespace Alvanix.rLib
{
	/// <summary>
	/// Runs one scene at a time. A jump takes effect at the start of the next Update: the old scene is
	/// unloaded (currentSceneNo already names the new one), then the new one made and loaded.
	/// </summary>
	public class rSceneManager
	{
		public rISceneFactory sceneFactory;
		public int currentSceneNo { get; private set; }

		rIScene _scene;
		bool _jump;
		int _nextNo;
		object _nextData;
		readonly Stack<KeyValuePair<int, object>> _history = new Stack<KeyValuePair<int, object>>();

		public rSceneManager()
		{
			currentSceneNo = -1;
		}

		public void JumpScene(int sceneNo, object initData = null)
		{
			if (_scene != null) _history.Push(new KeyValuePair<int, object>(currentSceneNo, _scene.Backup()));
			Request(sceneNo, initData);
		}

		/// <summary>Goes back to the scene before the last jump, loaded with its Backup.</summary>
		public void ReturnScene()
		{
			if (_history.Count == 0) return;
			KeyValuePair<int, object> prev = _history.Pop();
			Request(prev.Key, prev.Value);
		}

		void Request(int sceneNo, object data)
		{
			_jump = true;
			_nextNo = sceneNo;
			_nextData = data;
		}

		public void Update(float delta)
		{
			if (_jump)
			{
				_jump = false;
				currentSceneNo = _nextNo;
				if (_scene != null) _scene.Unload();
				_scene = sceneFactory.Create(_nextNo);
				if (_scene != null) _scene.Load(_nextData);
			}
			if (_scene != null) _scene.Update(delta);
		}

		public void Render()
		{
			if (_scene != null) _scene.Render();
		}
	}
}

using System;
using System.Collections.Generic;

namespace JaldaVel
{
	/// <summary>
	/// Runs work handed over from other threads on the main thread, once a frame.
	/// </summary>
	public class Dispatcher
	{
		readonly Queue<Action> _queue = new Queue<Action>();

		public void DoEvents()
		{
			while (true)
			{
				Action action;
				lock (_queue)
				{
					if (_queue.Count == 0) return;
					action = _queue.Dequeue();
				}
				action();
			}
		}
	}
}

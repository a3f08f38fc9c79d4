using System;
using System.Collections.Generic;

namespace Alvanix.rLib
{
	/// <summary>Actors updated every frame in priority order, lowest first.</summary>
	public class rActorManager
	{
		List<KeyValuePair<int, rIActor>> _actors = new List<KeyValuePair<int, rIActor>>();

		public void Regist(rIActor actor, int priority = 0)
		{
			lock (_actors)
			{
				int i = _actors.FindLastIndex(a => a.Key <= priority) + 1;
				_actors.Insert(i, new KeyValuePair<int, rIActor>(priority, actor));
			}
		}

		public void Remove(rIActor actor)
		{
			// Locked: the game's finalizers remove actors from the finalizer thread.
			lock (_actors) _actors.RemoveAll(a => a.Value == actor);
		}

		public void Update(float delta)
		{
			// Actors may register or remove actors while updating: those removed are skipped, those
			// added start on the next frame.
			KeyValuePair<int, rIActor>[] actors;
			lock (_actors) actors = _actors.ToArray();
			foreach (var a in actors)
			{
				bool live;
				lock (_actors) live = _actors.Contains(a);
				if (live) a.Value.Update(delta);
			}
		}
	}
}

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
			int i = _actors.FindLastIndex(a => a.Key <= priority) + 1;
			_actors.Insert(i, new KeyValuePair<int, rIActor>(priority, actor));
		}

		public void Remove(rIActor actor)
		{
			_actors.RemoveAll(a => a.Value == actor);
		}

		public void Update(float delta)
		{
			// Actors may register or remove actors while updating: those removed are skipped, those
			// added start on the next frame.
			foreach (var a in _actors.ToArray())
			{
				if (_actors.Contains(a)) a.Value.Update(delta);
			}
		}
	}
}

/*
 * Keeps each reference this tag took from rResourceManager under its group, with a closure that
 * frees it, so they can be dropped singly or all at once.
 */
using System;
using System.Collections.Generic;

namespace Alvanix.rLib
{
	/// <summary>References taken from rResourceManager under the tag's group; Free() drops just those.</summary>
	public class rResourceTag
	{
		string _group;
		List<KeyValuePair<string, Action>> _taken = new List<KeyValuePair<string, Action>>();

		public rResourceTag(string group)
		{
			_group = group;
		}

		public T Get<T>(string name)
		{
			T data = rResourceManager.I.Get<T>(name, _group);
			_taken.Add(new KeyValuePair<string, Action>(typeof(T).Name + ":" + name, () => rResourceManager.I.Free<T>(name, _group)));
			return data;
		}

		public T Get<T>(int id, string table)
		{
			return Get<T>(rResourceFileManager.I.GetName(id, table));
		}

		public void Free<T>(string name)
		{
			// Matches the first entry with the same type and name; two Gets of one resource make
			// two entries, so each Free drops one.
			int i = _taken.FindIndex(t => t.Key == typeof(T).Name + ":" + name);
			if (i < 0) return;
			_taken[i].Value();
			_taken.RemoveAt(i);
		}

		public void Free<T>(int id, string table)
		{
			Free<T>(rResourceFileManager.I.GetName(id, table));
		}

		public void Free()
		{
			foreach (var t in _taken) t.Value();
			_taken.Clear();
		}
	}
}

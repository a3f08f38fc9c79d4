using System;

namespace Alvanix.rLib
{
	/// <summary>A group of rResourceManager references named by the tag; Free() drops them all.</summary>
	public class rResourceTag
	{
		string _group;

		public rResourceTag(string group)
		{
			_group = group;
		}

		public T Get<T>(string name) { return rResourceManager.I.Get<T>(name, _group); }
		public T Get<T>(int id, string table) { return rResourceManager.I.Get<T>(id, table, _group); }
		public void Free<T>(string name) { rResourceManager.I.Free<T>(name, _group); }
		public void Free<T>(int id, string table) { rResourceManager.I.Free<T>(id, table, _group); }
		public void Free() { rResourceManager.I.FreeGroup(_group); }
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JaldaVel.Data;

namespace Alvanix.rLib
{
	/// <summary>
	/// Shared resources, by name (the path under the resource folder) or by id (a row of a
	/// resource table, see rResourceFileManager). Each group holds counted references; a resource
	/// is released when no group holds it any more. Objects published with Set stay their owner's.
	/// </summary>
	public class rResourceManager
	{
		class Entry
		{
			public object Data;
			public bool Owned;
			public Dictionary<string, int> Refs = new Dictionary<string, int>();
		}

		static rResourceManager _instance;

		public static rResourceManager I
		{
			get
			{
				if (_instance == null) _instance = new rResourceManager();
				return _instance;
			}
		}

		Dictionary<(Type, string), Entry> _entries = new Dictionary<(Type, string), Entry>();
		Dictionary<Type, object> _factories = new Dictionary<Type, object>();
		Dictionary<Type, Action<object, string, string>> _destroyers = new Dictionary<Type, Action<object, string, string>>();

		/// <summary>The folder that holds the loose resource files.</summary>
		public string Root { get; private set; } = "Resources";

		public void Initialize(string root)
		{
			lock (_entries) Root = root;
		}

		public void AddFactory<T>(rIResourceFactory<T> factory)
		{
			lock (_entries)
			{
				_factories[typeof(T)] = factory;
				_destroyers[typeof(T)] = factory.Destroy;
			}
		}

		public T Get<T>(string name, string group)
		{
			lock (_entries)
			{
				Entry e;
				if (!_entries.TryGetValue((typeof(T), name), out e))
				{
					object data = Create<T>(name, group);
					if (data == null) return default(T);
					e = new Entry { Data = data, Owned = true };
					_entries[(typeof(T), name)] = e;
				}
				AddRef(e, group);
				return (T)e.Data;
			}
		}

		public T Get<T>(int id, string table, string group)
		{
			return Get<T>(rResourceFileManager.I.GetName(id, table), group);
		}

		/// <summary>Publishes an object under a name, held by group; Free never disposes it.</summary>
		public void Set<T>(string name, T data, string group)
		{
			lock (_entries)
			{
				Entry e;
				if (!_entries.TryGetValue((typeof(T), name), out e))
				{
					e = new Entry();
					_entries[(typeof(T), name)] = e;
				}
				e.Data = data;
				e.Owned = false;
				AddRef(e, group);
			}
		}

		public void Free<T>(string name, string group)
		{
			lock (_entries)
			{
				Entry e;
				int n;
				if (!_entries.TryGetValue((typeof(T), name), out e) || !e.Refs.TryGetValue(group, out n)) return;
				if (1 < n)
				{
					e.Refs[group] = n - 1;
					return;
				}
				e.Refs.Remove(group);
				if (e.Refs.Count == 0) Release((typeof(T), name), e, group);
			}
		}

		public void Free<T>(int id, string table, string group)
		{
			Free<T>(rResourceFileManager.I.GetName(id, table), group);
		}

		public void FreeGroup(string group)
		{
			lock (_entries)
			{
				foreach (var kv in _entries.ToList())
				{
					if (kv.Value.Refs.Remove(group) && kv.Value.Refs.Count == 0) Release(kv.Key, kv.Value, group);
				}
			}
		}

		void AddRef(Entry e, string group)
		{
			int n;
			e.Refs.TryGetValue(group, out n);
			e.Refs[group] = n + 1;
		}

		void Release((Type, string) key, Entry e, string group)
		{
			_entries.Remove(key);
			if (!e.Owned) return;
			Action<object, string, string> destroy;
			if (_destroyers.TryGetValue(key.Item1, out destroy)) destroy(e.Data, key.Item2, group);
			else if (e.Data is rFile) ((rFile)e.Data).Close();
			else if (e.Data is rBindFile) ((rBindFile)e.Data).Close();
		}

		object Create<T>(string name, string group)
		{
			object factory;
			if (_factories.TryGetValue(typeof(T), out factory)) return ((rIResourceFactory<T>)factory).Create(name, group);
			if (typeof(T) == typeof(rBindFile)) return new rBindFile(Path.Combine(rResourceFileManager.I.Root, name));
			if (typeof(T) == typeof(rResourceFile) || typeof(T) == typeof(rFile)) return Open(name);
			throw new InvalidOperationException("rResourceManager: no " + typeof(T).Name + " named " + name);
		}

		/// <summary>
		/// The file, already read: from its container when a resource table binds it (the
		/// container is loaded if nobody holds it yet, and then held by the table's group), else
		/// the loose file.
		/// </summary>
		rResourceFile Open(string name)
		{
			rResourceFileManager.Location at;
			if (!rResourceFileManager.I.Find(name, out at) || at.Record.BindType != BindType.Bind)
			{
				rResourceFile file = new rResourceFile(Path.Combine(Root, name));
				file.ReadAll();
				return file;
			}
			Entry e;
			rBindFile bind = _entries.TryGetValue((typeof(rBindFile), at.Record.BindName), out e)
				? (rBindFile)e.Data : Get<rBindFile>(at.Record.BindName, at.Group);
			if (at.Record.Compress) bind.Decompress();
			bind.ReadAllWait();
			return new rResourceFile(bind.GetFile(at.Index).bytes);
		}
	}
}

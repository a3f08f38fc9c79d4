using System;
using System.Collections.Generic;
using JaldaVel.Data;

namespace Alvanix.rLib
{
	/// <summary>
	/// The resource tables (Resources/DB/Resource.dat rows), one per group. Record i of a table is
	/// resource id i; a bound record's index in its container is its rank among the table's
	/// records with the same BindName.
	/// </summary>
	public class rResourceFileManager
	{
		internal struct Location
		{
			public Resource Record;
			public int Index;
			public string Group;
		}

		static rResourceFileManager _instance;

		public static rResourceFileManager I
		{
			get
			{
				if (_instance == null) _instance = new rResourceFileManager();
				return _instance;
			}
		}

		Dictionary<string, Resource[]> _tables = new Dictionary<string, Resource[]>();
		Dictionary<string, Location> _names = new Dictionary<string, Location>();

		/// <summary>The folder that holds the containers.</summary>
		public string Root { get; private set; } = "Resources";

		public void Initialize(string root)
		{
			lock (_names)
			{
				Root = root;
				_tables.Clear();
				_names.Clear();
			}
		}

		public void Add(Resource[] records, string group)
		{
			lock (_names)
			{
				_tables[group] = records;
				Dictionary<string, int> ranks = new Dictionary<string, int>();
				foreach (Resource r in records)
				{
					int rank = 0;
					if (!string.IsNullOrEmpty(r.BindName))
					{
						ranks.TryGetValue(r.BindName, out rank);
						ranks[r.BindName] = rank + 1;
					}
					_names[r.Name] = new Location { Record = r, Index = rank, Group = group };
				}
			}
		}

		public string GetName(int id, string group)
		{
			lock (_names) return _tables[group][id].Name;
		}

		internal bool Find(string name, out Location location)
		{
			lock (_names) return _names.TryGetValue(name, out location);
		}
	}
}

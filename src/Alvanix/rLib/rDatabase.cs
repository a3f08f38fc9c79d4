using System;
using System.Threading.Tasks;

namespace Alvanix.rLib
{
	/// <summary>A table of T built from a file by the table's reader (its CreateDB).</summary>
	public class rDatabase<T>
	{
		Func<rDataBuffer, T[]> _create;
		volatile bool _loading;

		public rDatabase(Func<rDataBuffer, T[]> create)
		{
			_create = create;
		}

		public T[] DB { get; private set; }
		public int Length { get { return DB == null ? 0 : DB.Length; } }
		public bool IsLoading { get { return _loading; } }
		public bool IsLoaded { get { return DB != null; } }

		public T GetData(int id)
		{
			return DB[id];
		}

		/// <summary>Reads and builds the table on a background task; IsLoading until done.</summary>
		public void LoadData(rIFile file)
		{
			_loading = true;
			rSimpleTask.Begin();
			Task.Run(() =>
			{
				try
				{
					Load(file);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("rDatabase<" + typeof(T).Name + ">: " + e);
				}
				rSimpleTask.End();
			});
		}

		public void LoadData(string path)
		{
			LoadData(new rFile(path));
		}

		public void LoadDataSync(rIFile file)
		{
			_loading = true;
			Load(file);
		}

		void Load(rIFile file)
		{
			try
			{
				if (file.ReadAllWait()) DB = _create(file.Buffer);
			}
			finally
			{
				_loading = false;
			}
		}

		public void UnloadData()
		{
			DB = null;
		}

		public void Dispose()
		{
			UnloadData();
		}
	}
}

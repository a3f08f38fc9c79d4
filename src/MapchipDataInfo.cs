/*
 * Locates one map inside a packed map file. The MapDB row index picks the file and header, and the
 * position in that row's MapFiles picks the package entry. Load starts reading the file, IsReady
 * reports when it can be read, and Data extracts the entry.
 */
using Alvanix.rLib;
using Alvanix.rlLib;

namespace JaldaVel
{
	public class MapchipDataInfo
	{
		private int _column;
		private int _row;
		
		private rResourceFile _file = null;
		
		public MapchipDataInfo(int mapID, int column, int row)
		{
			MapID = mapID;
			_column = column;
			_row = row;
		}
		
		~MapchipDataInfo()
		{
			Unload();
		}

		public bool IsReady {
			// CreateMap refuses the map until this holds.
			get { return (_file != null && _file.isReady); }
		}

		public PackageData Data {
			get {
				uint totalLen = 0;
				// Extracts entry _row from the whole package file.
				return rlDataUtility.rlMpk_GetData(_file.bytes, _row, ref totalLen);
			}
		}

		public int MapID { get; protected set; }

		public int HeaderID {
			get { return _column; }
		}

		/// <summary>
		///  データロード（名称から作る）
		/// </summary>
		public void Load()
		{
			// A second Load does nothing while the file is held.
			if (_file != null)	return;
			
			_file = rResourceManager.I.Get<rResourceFile>(FileName, "Mapchip");
			_file.ReadAll();
		}

		/// <summary>
		///  解放
		/// </summary>
		public void Unload()
		{
			if (_file == null)	return;
			
			_file = null;
			rResourceManager.I.Free<rResourceFile>(FileName, "Mapchip");
		}

		private string FileName {
			get {
				// Row index 0 gives "Map/mef/_map_01.mpk", with the number padded to two digits.
				return string.Format("Map/mef/_map_{0:D2}.mpk", (_column + 1));
			}
		}
	}
}

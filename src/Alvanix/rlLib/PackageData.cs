using System;

namespace Alvanix.rlLib
{
	/*
	 * Map package (.mpk, e.g. Resources/Map/mef/_map_01.mpk), little-endian:
	 *   Int32 entry count, then per entry: Int32 byte length, then that many bytes.
	 * Entry n is the map data of row n (rlDataUtility.rlMpk_GetData), read by MapChip.MakeMapData:
	 *   2 bytes skipped, UInt16 width, UInt16 height, UInt8 compression flag (1: chip values in 1 byte,
	 *   else 2), 8 layer flags (255: layer absent), then per present layer run-length pairs
	 *   (value + 1, UInt8 count) over its rows; 3 hint layer flags and their runs, 2 collision layer
	 *   flags and their runs (runs carry over from layer to layer), UInt8 event count, and per event
	 *   UInt16 x, UInt16 y, UInt8 event id, UInt8 layer, 3 x UInt8 parameters.
	 */
	/// <summary>One entry of a map package, read from a cursor.</summary>
	public class PackageData
	{
		byte[] _data;

		public PackageData(byte[] data) { _data = data; }

		/// <summary>Read cursor (byte offset in the entry).</summary>
		public int Pos { get; set; }

		/// <summary>Reads a little-endian unsigned number of byteCount bytes and moves the cursor past it.</summary>
		public uint GetUInt(int byteCount)
		{
			uint v = rlDataUtility.rlSys_CtoIU(byteCount, _data, (uint)Pos);
			Pos += byteCount;
			return v;
		}
	}
}

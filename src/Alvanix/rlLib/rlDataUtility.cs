using System;

namespace Alvanix.rlLib
{
	/// <summary>Byte helpers for the map files (layout: see PackageData.cs).</summary>
	public static class rlDataUtility
	{
		/// <summary>Little-endian unsigned number of byteCount bytes at pos.</summary>
		public static uint rlSys_CtoIU(int byteCount, byte[] bytes, uint pos)
		{
			uint v = 0;
			for (int i = byteCount - 1; i >= 0; i--)
				v = (v << 8) | bytes[pos + i];
			return v;
		}

		/// <summary>Entry "no" of a map package; totalLen gets its byte length.</summary>
		public static PackageData rlMpk_GetData(byte[] bytes, int no, ref uint totalLen)
		{
			int p = 4;
			for (int i = 0; i < no; i++)
				p += 4 + BitConverter.ToInt32(bytes, p);
			totalLen = (uint)BitConverter.ToInt32(bytes, p);
			byte[] data = new byte[totalLen];
			Array.Copy(bytes, p + 4, data, 0, totalLen);
			return new PackageData(data);
		}
	}
}

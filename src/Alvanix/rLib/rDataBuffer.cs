using System;

namespace Alvanix.rLib
{
	/// <summary>A block of bytes handed to the table readers (CreateDB) through rBytesConverter.</summary>
	public class rDataBuffer
	{
		public rDataBuffer(byte[] bytes)
		{
			Bytes = bytes;
		}

		public byte[] Bytes { get; private set; }

		public int Length { get { return Bytes.Length; } }
	}
}

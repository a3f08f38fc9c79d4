using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Alvanix.rLib
{
	/// <summary>
	/// Sequential little-endian reader. ToUTF8: Int16 byte count, then the UTF-8 bytes;
	/// ToUTF8ByFix(n): n bytes of UTF-8, trailing zero bytes dropped.
	/// </summary>
	public class rBytesConverter
	{
		byte[] _data;
		int _pos;

		public rBytesConverter(rDataBuffer data) : this(data.Bytes, 0)
		{
		}

		public rBytesConverter(byte[] data, int pos)
		{
			_data = data;
			_pos = pos;
		}

		public void Seek(int pos) { _pos = pos; }
		public void SeekAdd(int offset) { _pos += offset; }

		ReadOnlySpan<byte> Take(int n)
		{
			ReadOnlySpan<byte> s = new ReadOnlySpan<byte>(_data, _pos, n);
			_pos += n;
			return s;
		}

		public sbyte ToInt8() { return (sbyte)_data[_pos++]; }
		public byte ToUInt8() { return _data[_pos++]; }
		public byte ToByte() { return _data[_pos++]; }
		public bool ToBoolean() { return _data[_pos++] != 0; }
		public short ToInt16() { return BinaryPrimitives.ReadInt16LittleEndian(Take(2)); }
		public ushort ToUInt16() { return BinaryPrimitives.ReadUInt16LittleEndian(Take(2)); }
		public int ToInt32() { return BinaryPrimitives.ReadInt32LittleEndian(Take(4)); }
		public uint ToUInt32() { return BinaryPrimitives.ReadUInt32LittleEndian(Take(4)); }

		public string ToUTF8()
		{
			return ToUTF8ByFix(ToInt16());
		}

		public string ToUTF8ByFix(int length)
		{
			return Encoding.UTF8.GetString(Take(length)).TrimEnd('\0');
		}

		// The same reads straight from a stream (the item header of a save, ItemFactory.Create).
		public static sbyte ToInt8(Stream src)
		{
			int b = src.ReadByte();
			if (b < 0) throw new EndOfStreamException();
			return (sbyte)b;
		}

		public static short ToInt16(Stream src)
		{
			Span<byte> b = stackalloc byte[2];
			src.ReadExactly(b);
			return BinaryPrimitives.ReadInt16LittleEndian(b);
		}
	}
}

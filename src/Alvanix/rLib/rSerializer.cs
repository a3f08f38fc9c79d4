using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Alvanix.rLib
{
	/// <summary>
	/// Binary save format, little endian. An object's header is its Version (Int16); the object
	/// writes its own fields after it. Values: bool and (s)byte 1 byte, Int16, Int32, Int64;
	/// string: Int16 UTF-8 byte count (-1 for null), then the bytes. A sequence: Int32 count, then
	/// the values; a value that is an rISerializable is a bool (not null) and, when true, what
	/// its Serialize writes.
	/// </summary>
	public static class rSerializer
	{
		static void Write(Stream dest, Span<byte> bytes) { dest.Write(bytes); }

		static byte[] Read(Stream src, int n)
		{
			byte[] b = new byte[n];
			src.ReadExactly(b);
			return b;
		}

		/// <summary>Writes only the header of obj (its Version).</summary>
		public static void Serialize(this Stream dest, rISerializable obj) { Serialize(dest, obj.Version); }
		public static void Deserialize(this Stream src, rISerializable obj) { obj.Version = DeserializeInt16(src); }

		public static void Serialize(this Stream dest, bool value) { dest.WriteByte(value ? (byte)1 : (byte)0); }
		public static void Serialize(this Stream dest, byte value) { dest.WriteByte(value); }
		public static void Serialize(this Stream dest, sbyte value) { dest.WriteByte((byte)value); }
		public static void Serialize(this Stream dest, short value) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteInt16LittleEndian(b, value); Write(dest, b); }
		public static void Serialize(this Stream dest, int value) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, value); Write(dest, b); }
		public static void Serialize(this Stream dest, long value) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, value); Write(dest, b); }

		static void SerializeString(Stream dest, string value)
		{
			if (value == null)
			{
				Serialize(dest, (short)-1);
				return;
			}
			byte[] b = Encoding.UTF8.GetBytes(value);
			Serialize(dest, (short)b.Length);
			dest.Write(b, 0, b.Length);
		}

		public static bool DeserializeBool(this Stream src) { return DeserializeUInt8(src) != 0; }
		public static sbyte DeserializeInt8(this Stream src) { return (sbyte)DeserializeUInt8(src); }
		public static short DeserializeInt16(this Stream src) { return BinaryPrimitives.ReadInt16LittleEndian(Read(src, 2)); }
		public static int DeserializeInt32(this Stream src) { return BinaryPrimitives.ReadInt32LittleEndian(Read(src, 4)); }
		public static long DeserializeInt64(this Stream src) { return BinaryPrimitives.ReadInt64LittleEndian(Read(src, 8)); }

		public static byte DeserializeUInt8(this Stream src)
		{
			int b = src.ReadByte();
			if (b < 0) throw new EndOfStreamException();
			return (byte)b;
		}

		static string DeserializeString(Stream src)
		{
			int n = DeserializeInt16(src);
			return n < 0 ? null : Encoding.UTF8.GetString(Read(src, n));
		}

		/// <summary>A sequence of values (bool, byte, sbyte, short, int, long, string) or of rISerializable.</summary>
		public static void Serialize<T>(this Stream dest, IEnumerable<T> values)
		{
			T[] array = values == null ? new T[0] : values.ToArray();
			Serialize(dest, array.Length);
			foreach (T value in array) SerializeValue(dest, value);
		}

		/// <summary>The first count values of an array.</summary>
		public static void Serialize(this Stream dest, int[] values, int count)
		{
			Serialize(dest, values.Take(count));
		}

		/// <summary>
		/// Reads a sequence of values into the given array and returns it; a new array when the
		/// given one is null or shorter than the sequence.
		/// </summary>
		public static T[] Deserialize<T>(this Stream src, T[] values)
		{
			int count = DeserializeInt32(src);
			if (values == null || values.Length < count) values = new T[count];
			for (int i = 0; i < count; i++) values[i] = (T)DeserializeValue(src, typeof(T));
			return values;
		}

		/// <summary>Reads a sequence of rISerializable; null where none was written.</summary>
		public static T[] Deserialize<T>(this Stream src) where T : rISerializable, new()
		{
			return DeserializeList(src, s =>
			{
				T obj = new T();
				obj.Deserialize(s);
				return obj;
			}).ToArray();
		}

		/// <summary>Reads a sequence of rISerializable, each built by create from the stream.</summary>
		public static List<T> DeserializeList<T>(this Stream src, Func<Stream, T> create)
		{
			int count = DeserializeInt32(src);
			List<T> list = new List<T>(count);
			for (int i = 0; i < count; i++) list.Add(DeserializeBool(src) ? create(src) : default(T));
			return list;
		}

		static void SerializeValue<T>(Stream dest, T value)
		{
			object v = value;
			if (typeof(rISerializable).IsAssignableFrom(typeof(T)) || v is rISerializable)
			{
				Serialize(dest, v != null);
				if (v != null) ((rISerializable)v).Serialize(dest);
			}
			else if (typeof(T) == typeof(string)) SerializeString(dest, (string)v);
			else if (v is bool) Serialize(dest, (bool)v);
			else if (v is byte) Serialize(dest, (byte)v);
			else if (v is sbyte) Serialize(dest, (sbyte)v);
			else if (v is short) Serialize(dest, (short)v);
			else if (v is int) Serialize(dest, (int)v);
			else if (v is long) Serialize(dest, (long)v);
			else throw new NotSupportedException("rSerializer: " + typeof(T).Name);
		}

		static object DeserializeValue(Stream src, Type type)
		{
			if (type == typeof(string)) return DeserializeString(src);
			if (type == typeof(bool)) return DeserializeBool(src);
			if (type == typeof(byte)) return DeserializeUInt8(src);
			if (type == typeof(sbyte)) return DeserializeInt8(src);
			if (type == typeof(short)) return DeserializeInt16(src);
			if (type == typeof(int)) return DeserializeInt32(src);
			if (type == typeof(long)) return DeserializeInt64(src);
			throw new NotSupportedException("rSerializer: " + type.Name);
		}
	}
}

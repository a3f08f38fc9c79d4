using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;

namespace Alvanix.rLib
{
	/// <summary>
	/// A .res container: Int32 file count, then per file Int32 byte length and the bytes (little
	/// endian). A container written gzip-compressed is read after Decompress().
	/// </summary>
	public class rBindFile
	{
		string _path;
		bool _compressed;
		rResourceFile[] _files;

		public rBindFile(string path)
		{
			_path = path;
		}

		public bool isReady { get { return _files != null; } }
		// Reads finish inside ReadAll, so a container is never caught half read.
		public bool isReading { get { return false; } }

		/// <summary>Marks the container as gzip-compressed: the next read inflates it.</summary>
		public void Decompress()
		{
			_compressed = true;
		}

		public bool ReadAll()
		{
			lock (this) return Read();
		}

		bool Read()
		{
			if (_files != null) return true;
			byte[] data;
			try
			{
				data = rFileManager.I.Read(_path);
			}
			catch (IOException e)
			{
				Console.Error.WriteLine("rBindFile: " + e.Message);
				return false;
			}
			if (_compressed)
			{
				using (MemoryStream dest = new MemoryStream())
				using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
				{
					gz.CopyTo(dest);
					data = dest.ToArray();
				}
			}
			int count = BinaryPrimitives.ReadInt32LittleEndian(data);
			rResourceFile[] files = new rResourceFile[count];
			int pos = 4;
			for (int i = 0; i < count; i++)
			{
				int length = BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(data, pos, 4));
				files[i] = new rResourceFile(new ReadOnlySpan<byte>(data, pos + 4, length).ToArray());
				pos += 4 + length;
			}
			_files = files;
			return true;
		}

		public bool ReadAllWait()
		{
			return ReadAll();
		}

		public rResourceFile GetFile(int index)
		{
			return _files[index];
		}

		public void Close()
		{
			_files = null;
		}
	}
}

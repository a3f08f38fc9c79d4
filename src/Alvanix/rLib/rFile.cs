using System;
using System.IO;
using System.Text;

namespace Alvanix.rLib
{
	/// <summary>
	/// A file read whole. Reads finish inside ReadAll (the stand-in host has no slow media), so
	/// isReady is true right after a successful ReadAll.
	/// </summary>
	public class rFile : rIFile
	{
		string _path;

		public rFile(string path)
		{
			_path = path;
		}

		protected rFile(byte[] data)
		{
			bytes = data;
		}

		public byte[] bytes { get; private set; }
		public rDataBuffer Buffer { get { return bytes == null ? null : new rDataBuffer(bytes); } }
		public string text { get { return bytes == null ? null : Encoding.UTF8.GetString(bytes); } }
		public bool isReady { get { return bytes != null; } }

		public bool ReadAll()
		{
			if (bytes == null && _path != null)
			{
				try
				{
					bytes = rFileManager.I.Read(_path);
				}
				catch (IOException e)
				{
					Console.Error.WriteLine("rFile: " + e.Message);
				}
			}
			return isReady;
		}

		public bool ReadAllWait()
		{
			return ReadAll();
		}

		public void Close()
		{
			bytes = null;
		}
	}
}

/*
 * A lazily made singleton reads whole files, resolving relative paths against the program's base
 * directory.
 */
using System;
using System.IO;

namespace Alvanix.rLib
{
	/// <summary>Reads files; a relative path is taken from the program's folder.</summary>
	public class rFileManager
	{
		static rFileManager _instance;

		public static rFileManager I
		{
			get
			{
				if (_instance == null) _instance = new rFileManager();
				return _instance;
			}
		}

		public static void CreateInstance() { _instance = new rFileManager(); }
		public static void DestroyInstance() { _instance = null; }

		public string FullPath(string path)
		{
			return Path.Combine(AppContext.BaseDirectory, path);
		}

		public byte[] Read(string path)
		{
			return File.ReadAllBytes(FullPath(path));
		}
	}
}

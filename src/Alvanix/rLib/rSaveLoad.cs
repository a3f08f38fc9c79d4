using System;
using System.IO;
using Sce.PlayStation.Core.Environment;

namespace Alvanix.rLib
{
	/// <summary>Save files in the application's Documents folder.</summary>
	public static class rSaveLoad
	{
		public enum LoadState
		{
			Complete,
			NotFound,
			Failed,
		}

		/// <summary>Reads the whole file into buffer; the read is done on return (wait or not).</summary>
		public static LoadState Load(string file, ref byte[] buffer, bool wait)
		{
			string path = Path.Combine(Storage.DocumentsPath, file);
			if (!File.Exists(path)) return LoadState.NotFound;
			try
			{
				buffer = File.ReadAllBytes(path);
				return LoadState.Complete;
			}
			catch (IOException)
			{
				return LoadState.Failed;
			}
		}

		/// <summary>Writes the whole file, through a temporary file so a failed write keeps the old save.</summary>
		public static bool Save(string file, byte[] data)
		{
			string path = Path.Combine(Storage.DocumentsPath, file);
			try
			{
				File.WriteAllBytes(path + ".tmp", data);
				File.Move(path + ".tmp", path, true);
				return true;
			}
			catch (IOException)
			{
				return false;
			}
		}
	}
}

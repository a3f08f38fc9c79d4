// Stand-in for the PSM SDK: not an SDK type. It names the folder that plays the app's /Documents.
using System;
using System.IO;

namespace Sce.PlayStation.Core.Environment
{
	/// <summary>
	/// The application's writable /Documents folder: the folder named by env PSM_DOCUMENTS, else
	/// Documents/ under the working directory. Made when first asked for.
	/// </summary>
	public static class Storage
	{
		public static string DocumentsPath
		{
			get
			{
				string path = global::System.Environment.GetEnvironmentVariable("PSM_DOCUMENTS");
				if (string.IsNullOrEmpty(path)) path = "Documents";
				path = Path.GetFullPath(path);
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}
}

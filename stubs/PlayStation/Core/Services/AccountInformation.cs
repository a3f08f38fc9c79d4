// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;
using System.IO;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.Core.Services
{
	/// <summary>
	/// The device's account. UniqueID is fixed per Documents folder: a random id made the first
	/// time and kept there in the file UniqueID.
	/// </summary>
	public static class AccountInformation
	{
		public static byte[] UniqueID
		{
			get
			{
				string file = Path.Combine(Storage.DocumentsPath, "UniqueID");
				if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return Guid.Parse(File.ReadAllText(file).Trim()).ToByteArray();
			}
		}
	}
}

using System;

namespace Alvanix.rLib
{
	/// <summary>A resource file: a loose file under the resource folder, or one entry of a container.</summary>
	public class rResourceFile : rFile
	{
		public rResourceFile(string path) : base(path)
		{
		}

		public rResourceFile(byte[] data) : base(data)
		{
		}
	}
}

using System;
using Sce.PlayStation.Core.Services;

namespace Alvanix.rLib
{
	/// <summary>The device the game runs on.</summary>
	public static class rTerminal
	{
		/// <summary>An id fixed per device; a save records it and loads only on the same device.</summary>
		public static byte[] UniqueID { get { return AccountInformation.UniqueID; } }
	}
}

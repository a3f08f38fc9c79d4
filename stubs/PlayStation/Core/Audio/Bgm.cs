// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.Core.Audio
{
	/// <summary>Music data: kept, never decoded.</summary>
	public class Bgm : IDisposable
	{
		byte[] _data;

		public Bgm(byte[] fileImage)
		{
			_data = fileImage;
		}

		public BgmPlayer CreatePlayer()
		{
			return new BgmPlayer();
		}

		public void Dispose()
		{
			_data = null;
		}
	}
}

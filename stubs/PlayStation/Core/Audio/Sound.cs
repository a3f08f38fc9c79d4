// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.Core.Audio
{
	/// <summary>Sound data: kept, never decoded.</summary>
	public class Sound : IDisposable
	{
		byte[] _data;

		public Sound(byte[] fileImage)
		{
			_data = fileImage;
		}

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer();
		}

		public void Dispose()
		{
			_data = null;
		}
	}
}

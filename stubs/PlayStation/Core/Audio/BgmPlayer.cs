// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.Core.Audio
{
	/// <summary>Keeps the play state and plays nothing: a looping player plays until stopped, any other one
	/// for the frame it was started in.</summary>
	public class BgmPlayer : IDisposable
	{
		int _start = -1;

		public float Volume { get; set; }
		public bool Loop { get; set; }
		public BgmStatus Status
		{
			get { return _start >= 0 && (Loop || _start == SystemEvents.Frame) ? BgmStatus.Playing : BgmStatus.Stopped; }
		}

		internal BgmPlayer()
		{
			Volume = 1f;
		}

		public void Play()
		{
			_start = SystemEvents.Frame;
		}

		public void Stop()
		{
			_start = -1;
		}

		public void Dispose()
		{
			Stop();
		}
	}
}

using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// A sound played through the host. It is loaded by rSoundManager.LoadAndPlay; Play before then plays
	/// it once loaded. The host volume is Volume times the master volume of its kind.
	/// </summary>
	public abstract class rSound : IDisposable
	{
		float _volume = 1f;
		bool _loop, _playOnLoad;

		public bool Loop
		{
			get { return _loop; }
			set { _loop = value; Apply(); }
		}
		public float Volume
		{
			get { return _volume; }
			set { _volume = value; Apply(); }
		}
		public bool IsReady { get; private set; }
		public abstract bool IsPlaying { get; }
		protected abstract float MasterVolume { get; }

		protected abstract void Create(byte[] data);
		protected abstract void Release();
		protected abstract void SetPlayer(float volume, bool loop);
		protected abstract void PlayPlayer();
		protected abstract void StopPlayer();

		internal void Load(byte[] data)
		{
			Create(data);
			IsReady = true;
			Apply();
			if (_playOnLoad) Play();
		}

		internal void Apply()
		{
			if (IsReady) SetPlayer(_volume * MasterVolume, _loop);
		}

		public void Play()
		{
			_playOnLoad = !IsReady;
			if (IsReady) PlayPlayer();
		}

		public void Stop()
		{
			_playOnLoad = false;
			if (IsReady) StopPlayer();
		}

		public void Unload()
		{
			Stop();
			if (IsReady) Release();
			IsReady = false;
			if (rSoundManager.I != null) rSoundManager.I.Forget(this);
		}

		public void Dispose()
		{
			Unload();
		}
	}
}

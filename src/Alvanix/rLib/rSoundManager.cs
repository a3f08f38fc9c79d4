using System;
using System.Collections.Generic;

namespace Alvanix.rLib
{
	/// <summary>
	/// Loads sounds from files and keeps the master volumes, which apply at once to every sound loaded.
	/// </summary>
	public class rSoundManager
	{
		public static rSoundManager I { get; private set; }

		/// <summary>Makes the instance unless there is one.</summary>
		public static void CreateInstance()
		{
			if (I == null) I = new rSoundManager();
		}

		/// <summary>Unloads every sound, then drops the instance.</summary>
		public static void DestroyInstance()
		{
			if (I == null) return;
			foreach (rSound sound in I._sounds.ToArray()) sound.Unload();
			I = null;
		}

		readonly List<rSound> _sounds = new List<rSound>();
		readonly Dictionary<rSound, rFile> _loading = new Dictionary<rSound, rFile>();
		float _se = 1f, _bgm = 1f;

		public float MasterVolumeSE
		{
			get { return _se; }
			set { _se = value; Apply(); }
		}
		public float MasterVolumeBgm
		{
			get { return _bgm; }
			set { _bgm = value; Apply(); }
		}
		public float MasterVolumeVoice { get; set; }

		rSoundManager()
		{
			MasterVolumeVoice = 1f;
		}

		void Apply()
		{
			foreach (rSound sound in _sounds) sound.Apply();
		}

		/// <summary>Reads file and plays sound from it once read: at the next Update, or now when wait is set
		/// (and the file has been read).</summary>
		public void LoadAndPlay(rSound sound, rFile file, bool wait)
		{
			if (!file.isReady) file.ReadAll();
			sound.Play();
			_sounds.Add(sound);
			_loading[sound] = file;
			if (wait) Update(0);
		}

		public void Unload(rSound sound)
		{
			if (sound != null) sound.Unload();
		}

		internal void Forget(rSound sound)
		{
			_sounds.Remove(sound);
			_loading.Remove(sound);
		}

		public void Stop(rSound sound)
		{
			if (sound != null) sound.Stop();
		}

		public void Update(float delta)
		{
			foreach (KeyValuePair<rSound, rFile> load in new List<KeyValuePair<rSound, rFile>>(_loading))
			{
				if (!load.Value.isReady) continue;
				load.Key.Load(load.Value.bytes);
				_loading.Remove(load.Key);
			}
		}
	}
}

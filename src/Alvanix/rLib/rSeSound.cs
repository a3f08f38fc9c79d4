/*
 * Plays a sound effect through a host Sound and its SoundPlayer, built from the bytes in Create
 * and disposed in Release; rSound calls these and passes a volume already multiplied by the SE
 * master volume.
 */
using System;
using Sce.PlayStation.Core.Audio;

namespace Alvanix.rLib
{
	/// <summary>
	/// A sound effect (host Sound), at the SE master volume.
	/// </summary>
	public class rSeSound : rSound
	{
		Sound _sound;
		SoundPlayer _player;

		public override bool IsPlaying
		{
			get { return _player != null && _player.Status == SoundStatus.Playing; }
		}
		protected override float MasterVolume
		{
			get { return rSoundManager.I.MasterVolumeSE; }
		}

		protected override void Create(byte[] data)
		{
			_sound = new Sound(data);
			_player = _sound.CreatePlayer();
		}

		protected override void Release()
		{
			// Nulling both fields afterwards makes IsPlaying read false instead of querying a
			// disposed player.
			_player.Dispose();
			_sound.Dispose();
			_player = null;
			_sound = null;
		}

		protected override void SetPlayer(float volume, bool loop)
		{
			_player.Volume = volume;
			_player.Loop = loop;
		}

		protected override void PlayPlayer() { _player.Play(); }
		protected override void StopPlayer() { _player.Stop(); }
	}
}

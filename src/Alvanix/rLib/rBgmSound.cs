/*
 * Plays music through the host Bgm and its BgmPlayer, filling the rSound hooks: Create builds the
 * player from the bytes, SetPlayer sets volume and looping, and Release disposes the player before
 * the sound it came from.
 */
using System;
using Sce.PlayStation.Core.Audio;

namespace Alvanix.rLib
{
	/// <summary>
	/// Music (host Bgm), at the BGM master volume.
	/// </summary>
	public class rBgmSound : rSound
	{
		Bgm _sound;
		BgmPlayer _player;

		public override bool IsPlaying
		{
			// The player is null after Release, so IsPlaying is then false instead of throwing.
			get { return _player != null && _player.Status == BgmStatus.Playing; }
		}
		protected override float MasterVolume
		{
			get { return rSoundManager.I.MasterVolumeBgm; }
		}

		protected override void Create(byte[] data)
		{
			_sound = new Bgm(data);
			_player = _sound.CreatePlayer();
		}

		protected override void Release()
		{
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

using System;

namespace Alvanix.rLib
{
	/// <summary>Plays the sound an effect frame names (its id less one).</summary>
	public interface IEffectSoundPlayer
	{
		void Play(int id);
	}
}

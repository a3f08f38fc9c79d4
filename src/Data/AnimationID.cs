using System;

namespace JaldaVel.Data
{
	/// <summary>
	/// Character animations (CharacterRenderer.Anime); scripts and NPC rows give them as numbers.
	/// </summary>
	public enum AnimationID
	{
		WaitAnime,
		WalkAnime,
		SitdownAnime,
		ItemAnime,
		StandupBustAnime,
		AttackAnime,
		ShootAnime,
		DamageAnime,
		DieAnime,
		BattleWaitAnime,
	}
}

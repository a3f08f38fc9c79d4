using System;

namespace JaldaVel.Data
{
	/// <summary>
	/// Row index into BattleCharaAnime.dat, read from Enemy.dat and Character.dat.
	/// </summary>
	public enum BattleAnimeID
	{
	}
}

using System;

namespace JaldaVel.Data
{
	/// <summary>
	/// Enemy.dat Ability; 0 is none.
	/// </summary>
	public enum Ability
	{
		Fix = 1,
		Mimic,
		Transparent,
	}
}

using System;

namespace JaldaVel.Data
{
	/// <summary>
	/// Enemy.dat Behavior; 0 is an ordinary enemy.
	/// </summary>
	public enum Behavior
	{
		Fix = 1,
		Escape,
		Wander,
	}
}

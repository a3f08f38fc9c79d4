namespace JaldaVel.Data
{
	/// <summary>
	/// 死因
	/// </summary>
	public enum DeathID
	{
		/// <summary>
		/// DeathUnknown is zero, the default cause.
		/// </summary>
		DeathUnknown,
		DeathMurder,
		DeathHunger,		//空腹
		DeathSuicide,
		DeathTrap,
		DeathAlive,

		Max,
	}
}

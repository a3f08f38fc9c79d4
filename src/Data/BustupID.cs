namespace JaldaVel.Data
{
	/// <summary>
	/// Bust-up slot; a script's bust-up number minus one. The row of a bust-up table.
	/// </summary>
	public enum BustupID
	{
		Bustup_001,
		Bustup_002,
		Bustup_003,
		Bustup_004,
		Bustup_005,
		Bustup_006,
		Bustup_007,
	}
}

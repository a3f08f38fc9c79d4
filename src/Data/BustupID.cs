namespace JaldaVel.Data
{
	/// <summary>
	/// Bust-up slot (0 to 6); a script's bust-up number minus one. The row of a bust-up table.
	/// </summary>
	public enum BustupID
	{
	}
}

using System;

namespace JaldaVel.Data
{
	/// <summary>
	/// What a Trophy row counts (DungeonRecord.Record).
	/// </summary>
	public enum RecordType
	{
		KillFamily,
		Trade,
		MissInARow,
	}
}

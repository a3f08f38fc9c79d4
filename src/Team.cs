using System;

namespace JaldaVel
{
	/// <summary>
	/// Bit flags: characters sharing a bit are friends (CharacterBase.FriendTeam).
	/// </summary>
	[Flags]
	public enum Team
	{
		Player = 1,
		Enemy = 2,
		Neutral = 4,
	}
}

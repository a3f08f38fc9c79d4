/*
 * Numbers three special room kinds from 0 to 2, with Max at 3.
 */
using Sce.PlayStation.Core;

namespace JaldaVel.Data
{
	public enum SpecialRoom
	{
		MiddleRoom = 0,
		LargeRoom,
		MonsterHouse,
		Max,
	};
}

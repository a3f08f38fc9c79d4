using System;

namespace JaldaVel
{
	/// <summary>
	/// Kind of a map object (iMapObject.Type).
	/// </summary>
	public enum ObjectType
	{
		Player,
		Enemy,
		Npc,
		Item,
		Trap,
		Event,
		Object,
		Image,
	}
}

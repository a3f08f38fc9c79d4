/*
 * Kinds of attack: none, with a sword, or with an arrow.
 */
using System;

namespace JaldaVel
{
	public enum AttackType
	{
		None,
		Sword,
		Arrow,
	}
}

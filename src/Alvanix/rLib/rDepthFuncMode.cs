/*
 * Depth test comparisons; LESS_EQUAL is another spelling of Lequal.
 */
using System;

namespace Alvanix.rLib
{
	public enum rDepthFuncMode
	{
		Less,
		Lequal,
		LESS_EQUAL = Lequal,
		GREATER_EQUAL,
	}
}

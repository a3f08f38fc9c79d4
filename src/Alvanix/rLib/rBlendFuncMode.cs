/*
 * Blend equations: add, or subtract the source from the destination.
 */
using System;

namespace Alvanix.rLib
{
	public enum rBlendFuncMode
	{
		Add,
		ReverseSubtract,
	}
}

/*
 * Texture filter choices; Point and POINT are aliases of Nearest.
 */
using System;

namespace Alvanix.rLib
{
	public enum rTextureFilterMode
	{
		Nearest,
		Linear,
		Point = Nearest,
		POINT = Nearest,
	}
}

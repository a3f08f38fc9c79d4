using System;

namespace Alvanix.rLib
{
	public enum rFontStyle
	{
		Normal = 0,	// the host font style of the same value (Regular)
	}
}

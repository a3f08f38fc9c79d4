/*
 * Blend factors: one, source alpha, and one minus source alpha.
 */
using System;

namespace Alvanix.rLib
{
	public enum rBlendFuncFactor
	{
		One,
		SrcAlpha,
		OneMinusSrcAlpha,
	}
}

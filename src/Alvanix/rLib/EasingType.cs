using System;

namespace Alvanix.rLib
{
	/// <summary>Easing curves. Spellings of the same curve have the same value.</summary>
	public enum EasingType
	{
		Linear,
		Quad_In,
		QuadOut, EaseOutQuad = QuadOut,
		QuartOut,
		Cubic_InOut,
		Sin_InOut, Cosin = Sin_InOut,
		EaseOutSine,
		Boomerang,	// overshoots the end value, then comes back to it
		Shake,		// swings around the value, by an amplitude that goes from the start value to the end one
	}
}

using System;

namespace JaldaVel
{
	/// <summary>
	/// A way relative to the facing, clockwise from Forward; added to a Direction modulo 8.
	/// None is 8, so modulo 8 it leaves the facing as it is.
	/// </summary>
	public enum Arrow
	{
		Forward,
		ForwardRight,
		Right,
		BackwardRight,
		Backward,
		BackwardLeft,
		Left,
		ForwardLeft,
		None,
	}
}

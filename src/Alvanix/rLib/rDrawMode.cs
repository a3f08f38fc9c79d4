/*
 * Primitive kinds to draw; TRIANGLES is another spelling of Triangles.
 */
using System;

namespace Alvanix.rLib
{
	public enum rDrawMode
	{
		Triangles,
		TRIANGLES = Triangles,
		TRIANGLE_STRIP,
	}
}

/*
 * Something advanced each frame by Update with a time step.
 */
using System;

namespace Alvanix.rLib
{
	public interface rIActor
	{
		void Update(float delta);
	}
}

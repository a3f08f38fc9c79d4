/*
 * Something drawn by Render, as rRenderLayer calls it in priority order.
 */
using System;

namespace Alvanix.rLib
{
	public interface rIRenderer
	{
		void Render();
	}
}

// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.Core.Graphics
{
	public class FrameBuffer
	{
		public int Width { get; private set; }
		public int Height { get; private set; }

		internal FrameBuffer(int width, int height) { Width = width; Height = height; }
	}
}

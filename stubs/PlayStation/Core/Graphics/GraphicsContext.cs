// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.Core.Graphics
{
	/// <summary>The display: a 960x544 screen that draws nothing.</summary>
	public class GraphicsContext : IDisposable
	{
		public FrameBuffer Screen { get; private set; }

		public GraphicsContext() { Screen = new FrameBuffer(960, 544); }

		public void SetClearColor(float r, float g, float b, float a) { }
		public void Clear() { }
		public void SetViewport(int x, int y, int w, int h) { }
		public void DrawArrays(DrawMode mode, int first, int count) { }
		public void SwapBuffers() { }
		public void Dispose() { }
	}
}

using System;

namespace Alvanix.rLib
{
	/// <summary>Fits the target screen into the real one: scaled to fit whole, centred, aspect kept.</summary>
	public class rResolutionFit
	{
		rRecti _viewport;

		public void Initialize(rVector2 target, rVector2 screen)
		{
			float scale = Math.Min(screen.x / target.x, screen.y / target.y);
			int w = (int)(target.x * scale), h = (int)(target.y * scale);
			_viewport = new rRecti(((int)screen.x - w) / 2, ((int)screen.y - h) / 2, w, h);
		}

		public void SetViewport(rCamera camera)
		{
			camera.Viewport = _viewport;
		}
	}
}

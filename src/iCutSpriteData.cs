using System;
using Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// One cut of a sprite sheet, in sheet pixels.
	/// </summary>
	public interface iCutSpriteData
	{
		short Left { get; }
		short Top { get; }
		int Right { get; }
		int Bottom { get; }
		short Width { get; }
		short Height { get; }
		rRect Rect { get; }
	}
}

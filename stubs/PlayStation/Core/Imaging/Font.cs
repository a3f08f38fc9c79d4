// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.Core.Imaging
{
	/// <summary>A system font with fixed metrics: full-width characters are Size wide, the others half that.</summary>
	public class Font
	{
		public int Size { get; private set; }

		public Font(FontAlias alias, int size, FontStyle style) { Size = size; }

		public int GetTextWidth(string text)
		{
			int w = 0;
			foreach (char c in text)
			{
				// Latin, Greek, Cyrillic and the half-width forms are narrow; CJK and symbols are full width.
				w += (c < 0x2000 || (c >= 0xFF61 && c <= 0xFFDC)) ? Size / 2 : Size;
			}
			return w;
		}
	}
}

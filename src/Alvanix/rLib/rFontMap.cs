using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Imaging;

namespace Alvanix.rLib
{
	/// <summary>
	/// Where each glyph of a font's character list sits on its glyph sheet: left to right in rows
	/// one font size high, a new row when the sheet width is full.
	/// </summary>
	public class rFontMap
	{
		Dictionary<char, rRect> _glyphs = new Dictionary<char, rRect>();

		internal Font Font { get; private set; }
		internal int Width { get; private set; }
		internal int Height { get; private set; }

		internal rFontMap(Font font, string chars, int width)
		{
			Font = font;
			Width = width;
			float x = 0, y = 0;
			foreach (char c in chars)
			{
				if (c < ' ' || _glyphs.ContainsKey(c)) continue;
				float w = font.GetTextWidth(c.ToString());
				if (width < x + w)
				{
					x = 0;
					y += font.Size;
				}
				_glyphs.Add(c, new rRect(x, y, w, font.Size));
				x += w;
			}
			Height = (int)y + font.Size;
		}

		/// <summary>The glyph's rect on the sheet in pixels; false for a character not in the list.</summary>
		internal bool GetGlyph(char c, out rRect rect)
		{
			return _glyphs.TryGetValue(c, out rect);
		}
	}
}

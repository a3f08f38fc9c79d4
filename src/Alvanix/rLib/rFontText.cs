using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// A text laid out in a font: one quad per character (a newline gets an empty one), in
	/// TextSprite, drawn through Matrix. Height is the line height (the font size unless set),
	/// Space the gaps added between characters (x) and between lines (y).
	/// </summary>
	public class rFontText
	{
		rFont _font;
		rFontMap _map;
		rRect[] _rects = new rRect[0];
		rRect _bounds;
		float _z;

		public rSprite TextSprite { get; private set; }
		/// <summary>null while nothing is set.</summary>
		public string Text { get; private set; }
		public int Length { get { return Text == null ? 0 : Text.Length; } }
		public float Height { get; set; }
		public rVector2 Space { get; set; }
		/// <summary>From the position given to Set: the widest line's width and one line's height.</summary>
		public rRect Bounds { get { return _bounds; } }

		public rFontText(rFont font, rFontMap fontMap, rShader shader)
		{
			_font = font;
			_map = fontMap;
			Height = font.Size;
			TextSprite = new rSprite(true);
			TextSprite.Shader = shader;
			TextSprite.SetTexture(font.Texture);
			Layout(null, 0, 0, 0, rColors.White);
		}

		public virtual bool IsVisible { get { return TextSprite.IsVisible; } set { TextSprite.IsVisible = value; } }
		public virtual rMatrix4 Matrix { get { return TextSprite.Matrix; } set { TextSprite.Matrix = value; } }

		/// <summary>Empties the text and takes it off its font's list; Set may fill it again.</summary>
		public virtual void Dispose()
		{
			Layout(null, 0, 0, 0, rColors.White);
			_font.Forget(this);
		}

		public virtual void Set(string text, float x, float y, float z, rVector4 color, bool isVisible = true)
		{
			Layout(text, x, y, z, color);
			IsVisible = isVisible;
		}

		public virtual void Clear()
		{
			Layout(null, 0, 0, 0, rColors.White);
		}

		void Layout(string text, float x, float y, float z, rVector4 color)
		{
			ushort[] quad = { 0, 1, 2, 2, 1, 3 };
			Text = text;
			_z = z;
			int n = Length;
			_rects = new rRect[n];
			rVerticesP3TC v = TextSprite.VerticiesColor;
			v.Create(n * 4);
			ushort[] indices = new ushort[n * 6];
			float scale = Height / _font.Size, cx = x, cy = y, width = 0;
			for (int i = 0; i < n; i++)
			{
				char c = text[i];
				bool newline = c == '\n';
				if (newline)
				{
					cx = x;
					cy += Height + Space.y;
				}
				float w = newline ? 0 : _map.Font.GetTextWidth(c.ToString()) * scale;
				rRect r = _rects[i] = new rRect(cx, cy, w, newline ? 0 : Height), g;
				width = Math.Max(width, cx + w - x);
				if (!newline) cx += w + Space.x;
				int b = i * 4;
				v.Pos[b] = new rVector3(r.x, r.y, z);
				v.Pos[b + 1] = new rVector3(r.x, r.y + r.height, z);
				v.Pos[b + 2] = new rVector3(r.x + r.width, r.y, z);
				v.Pos[b + 3] = new rVector3(r.x + r.width, r.y + r.height, z);
				if (_map.GetGlyph(c, out g))
				{
					float u0 = g.x / _map.Width, v0 = g.y / _map.Height, u1 = (g.x + g.width) / _map.Width, v1 = (g.y + g.height) / _map.Height;
					v.Tex[b] = new rVector2(u0, v0);
					v.Tex[b + 1] = new rVector2(u0, v1);
					v.Tex[b + 2] = new rVector2(u1, v0);
					v.Tex[b + 3] = new rVector2(u1, v1);
				}
				for (int k = 0; k < 4; k++) v.Color[b + k] = color;
				for (int k = 0; k < 6; k++) indices[i * 6 + k] = (ushort)(b + quad[k]);
			}
			TextSprite.Indices = indices;
			TextSprite.IsUpdate = true;
			_bounds = new rRect(x, y, width, Height);
		}

		public void SetColor(rVector4 color)
		{
			SetColor(0, -1, color);
		}

		/// <summary>Colours count characters from start on; a count below zero runs to the end.</summary>
		public void SetColor(int start, int count, rVector4 color)
		{
			int end = count < 0 ? Length : Math.Min(Length, start + count);
			rVector4[] c = TextSprite.VerticiesColor.Color;
			for (int i = start * 4; i < end * 4; i++) c[i] = color;
			TextSprite.IsUpdate = true;
		}

		/// <summary>Where the character at index is, as laid out by Set (before Matrix), and its z.</summary>
		public bool GetCharaRect(int index, ref rRect rect, ref float z)
		{
			if (index < 0 || _rects.Length <= index) return false;
			rect = _rects[index];
			z = _z;
			return true;
		}

		public virtual void Render()
		{
			TextSprite.Render();
		}
	}
}

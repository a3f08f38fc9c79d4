using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// A textured quad (or any indexed mesh in Verticies/Indices) drawn through Matrix. Vertices run
	/// top-left, bottom-left, top-right, bottom-right. After the vertex arrays are changed in place,
	/// IsUpdate makes the next Render copy them to the buffer again.
	/// </summary>
	public class rSprite : IDisposable
	{
		bool _isColor;
		rAnchor.At _at = rAnchor.At.LT;
		rVerticesBuffer<rVerticesP3TC> _buffer = new rVerticesBuffer<rVerticesP3TC>();

		public rMatrix4 Matrix = rMatrix4.Identity;
		public rVerticesP3TC Verticies = new rVerticesP3TC();
		/// <summary>Triangle list; null draws the four vertices as a strip.</summary>
		public ushort[] Indices;
		public rShader Shader { get; set; }
		public rTexture Texture { get; private set; }
		public bool IsVisible { get; set; }
		public bool IsUpdate { get; set; }
		/// <summary>The same vertices, with their colours.</summary>
		public rVerticesP3TC VerticiesColor { get { return Verticies; } }

		/// <summary>isColor: drawn with the vertex colours (SpriteColorShader) unless Shader says otherwise.</summary>
		public rSprite(bool isColor)
		{
			_isColor = isColor;
			IsVisible = true;
			Verticies.Create(4);
			SetRectVertex(_at, true);
			SetColor(rColors.White);
		}

		/// <summary>A 1x1 quad around the anchor; Matrix scales it.</summary>
		public void SetRectVertex(rAnchor.At at, bool resetTexCoord)
		{
			SetRectVertex(1, 1, at, resetTexCoord);
		}

		/// <summary>A width x height quad placed so that the anchor point is at the origin.</summary>
		public void SetRectVertex(float width, float height, rAnchor.At at, bool resetTexCoord)
		{
			_at = at;
			if (Verticies.Pos.Length != 4)
			{
				Verticies.Create(4);
				SetColor(rColors.White);
			}
			float l = -rAnchor.RateH(at) * width, t = -rAnchor.RateV(at) * height;
			rVector3[] p = Verticies.Pos;
			p[0] = new rVector3(l, t, 0);
			p[1] = new rVector3(l, t + height, 0);
			p[2] = new rVector3(l + width, t, 0);
			p[3] = new rVector3(l + width, t + height, 0);
			if (resetTexCoord) SetTexCoord(0, 0, 1, 1);
			Indices = null;
			IsUpdate = true;
		}

		/// <summary>The whole texture; resize makes the quad the texture's size.</summary>
		public void SetTexture(rTexture tex, bool resize = false)
		{
			Texture = tex;
			if (Verticies.Pos.Length == 4) SetTexCoord(0, 0, 1, 1);
			if (resize) SetRectVertex(tex.width, tex.height, _at, false);
			IsUpdate = true;
		}

		public void SetTexture(rTexture tex, float left, float width, float top, float height, bool resize)
		{
			SetTextureRect(tex, left, width, top, height, resize);
		}

		/// <summary>A part of the texture, in its pixels; resize makes the quad that size.</summary>
		public void SetTextureRect(rTexture tex, float left, float width, float top, float height, bool resize = false)
		{
			Texture = tex;
			SetTexCoord(left / tex.width, top / tex.height, (left + width) / tex.width, (top + height) / tex.height);
			if (resize) SetRectVertex(width, height, _at, false);
			IsUpdate = true;
		}

		void SetTexCoord(float u0, float v0, float u1, float v1)
		{
			rVector2[] t = Verticies.Tex;
			t[0] = new rVector2(u0, v0);
			t[1] = new rVector2(u0, v1);
			t[2] = new rVector2(u1, v0);
			t[3] = new rVector2(u1, v1);
		}

		/// <summary>Turns the picture upside down.</summary>
		public void FlipV()
		{
			rVector2[] t = Verticies.Tex;
			float v = t[0].y; t[0].y = t[1].y; t[1].y = v;
			v = t[2].y; t[2].y = t[3].y; t[3].y = v;
			IsUpdate = true;
		}

		public void SetColor(rVector4 color)
		{
			for (int i = 0; i < Verticies.Color.Length; i++) Verticies.Color[i] = color;
			IsUpdate = true;
		}

		public void SetZ(float z)
		{
			Matrix.M43 = z;
		}

		public void Render()
		{
			Draw(Shader, Texture);
		}

		/// <summary>Draws with the given shader and texture (a package's, when the sprite has none).</summary>
		internal void Draw(rShader shader, rTexture tex)
		{
			if (!IsVisible) return;
			if (IsUpdate)
			{
				_buffer.Bind(Verticies);
				if (Indices != null) _buffer.BindIndex(Indices);
				IsUpdate = false;
			}
			(shader ?? (_isColor ? rGraphics.I.SpriteColorShader : rGraphics.I.SpriteShader)).Set();
			if (tex != null) tex.SetTexture(0);
			rGraphics.I.PushMatrix(ref Matrix);
			if (Indices != null) _buffer.Draw(rDrawMode.Triangles, Indices.Length);
			else _buffer.Draw(rDrawMode.TRIANGLE_STRIP, Verticies.Pos.Length);
			rGraphics.I.PopMatrix();
		}

		public void Dispose()
		{
			_buffer.Dispose();
			Texture = null;
		}
	}
}

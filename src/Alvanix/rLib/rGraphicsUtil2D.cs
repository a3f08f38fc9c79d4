/*
 * Turns each shape into 2D points and hands them to the shared Draw step, which gives every x,y
 * pair the depth z and the colour and draws them with the vertex-colour shader. Draw refills one
 * reusable vertex set and buffer on each call, so Initialize must run before any shape is drawn.
 */
using System;

namespace Alvanix.rLib
{
	/// <summary>Plain shapes in one colour, drawn at once with VertexColorShader.</summary>
	public static class rGraphicsUtil2D
	{
		/// <summary>
		/// Each slice is one triangle, so a circle takes 32 triangles, or 96 vertices.
		/// </summary>
		const int CircleSegments = 32;

		static rVerticesP3C _vertices;
		static rVerticesBuffer<rVerticesP3C> _buffer;

		public static void Initialize()
		{
			_vertices = new rVerticesP3C();
			_buffer = new rVerticesBuffer<rVerticesP3C>();
		}

		public static void Dispose()
		{
			_buffer.Dispose();
			_vertices.Dispose();
		}

		public static void FillRect(rRect rect, float z, rVector4 color)
		{
			FillRect(rect.x, rect.y, z, rect.width, rect.height, color);
		}

		public static void FillRect(float x, float y, float z, float width, float height, rVector4 color)
		{
			// The strip order left-top, left-bottom, right-top, right-bottom yields two triangles
			// that cover the rect.
			Draw(rDrawMode.TRIANGLE_STRIP, z, color, x, y, x, y + height, x + width, y, x + width, y + height);
		}

		/// <summary>The outline, lineWidth thick inside the rect.</summary>
		public static void DrawRect(float x, float y, float z, float width, float height, rVector4 color, float lineWidth)
		{
			float r = x + width, b = y + height, w = lineWidth;
			// Ten points alternate outer and inner corners around the rect and repeat the first
			// pair to close the frame.
			Draw(rDrawMode.TRIANGLE_STRIP, z, color, x, y, x + w, y + w, r, y, r - w, y + w,
				r, b, r - w, b - w, x, b, x + w, b - w, x, y, x + w, y + w);
		}

		public static void FillCircle(float x, float y, float z, float radius, rVector4 color)
		{
			// Six floats per slice: the centre, then the rim points at the slice's start and end
			// angles.
			float[] xy = new float[CircleSegments * 6];
			for (int i = 0; i < CircleSegments; i++)
			{
				double a0 = Math.PI * 2 * i / CircleSegments, a1 = Math.PI * 2 * (i + 1) / CircleSegments;
				xy[i * 6] = x; xy[i * 6 + 1] = y;
				xy[i * 6 + 2] = x + radius * (float)Math.Cos(a0); xy[i * 6 + 3] = y + radius * (float)Math.Sin(a0);
				xy[i * 6 + 4] = x + radius * (float)Math.Cos(a1); xy[i * 6 + 5] = y + radius * (float)Math.Sin(a1);
			}
			Draw(rDrawMode.Triangles, z, color, xy);
		}

		static void Draw(rDrawMode mode, float z, rVector4 color, params float[] xy)
		{
			// The vertex count is half the float count.
			_vertices.Create(xy.Length / 2);
			for (int i = 0; i < _vertices.Pos.Length; i++)
			{
				_vertices.Pos[i] = new rVector3(xy[i * 2], xy[i * 2 + 1], z);
				_vertices.Color[i] = color;
			}
			_buffer.Bind(_vertices);
			rGraphics.I.VertexColorShader.SetParameterWithDefaultTransform(0);
			rGraphics.I.VertexColorShader.Set();
			_buffer.Draw(mode);
		}
	}
}

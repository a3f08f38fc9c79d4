using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// A vertex buffer: Bind copies the vertices (and indices) in, so the arrays may change or go
	/// afterwards; Draw hands them to the display.
	/// </summary>
	public class rVerticesBuffer<T> where T : rVerticesP3C
	{
		rVector3[] _pos;
		rVector4[] _color;
		rVector2[] _tex;
		ushort[] _indices;

		public void Create(T vertices)
		{
			int n = vertices.Pos.Length;
			_pos = new rVector3[n];
			_color = new rVector4[n];
			if (vertices is rVerticesP3TC) _tex = new rVector2[n];
		}

		public void Create(T vertices, int indexNum)
		{
			Create(vertices);
			_indices = new ushort[indexNum];
		}

		public void Bind(T vertices)
		{
			if (_pos == null || _pos.Length != vertices.Pos.Length) Create(vertices);
			Bind(vertices, 0, 0, vertices.Pos.Length);
		}

		public void Bind(T vertices, ushort[] indices)
		{
			Bind(vertices);
			BindIndex(indices);
		}

		/// <summary>Copies count vertices from srcIndex on to dstIndex on.</summary>
		public void Bind(T vertices, int dstIndex, int srcIndex, int count)
		{
			Array.Copy(vertices.Pos, srcIndex, _pos, dstIndex, count);
			Array.Copy(vertices.Color, srcIndex, _color, dstIndex, count);
			rVerticesP3TC tc = vertices as rVerticesP3TC;
			if (tc != null) Array.Copy(tc.Tex, srcIndex, _tex, dstIndex, count);
		}

		public void BindColor(T vertices)
		{
			Array.Copy(vertices.Color, _color, _color.Length);
		}

		public void BindIndex(ushort[] indices)
		{
			_indices = (ushort[])indices.Clone();
		}

		/// <summary>Draws every index, or every vertex when there are no indices.</summary>
		public void Draw(rDrawMode mode)
		{
			Draw(mode, _indices != null ? _indices.Length : _pos.Length);
		}

		public void Draw(rDrawMode mode, int count)
		{
			rGraphics.I.Draw(mode, count);
		}

		public void Dispose()
		{
			_pos = null;
			_color = null;
			_tex = null;
			_indices = null;
		}
	}
}

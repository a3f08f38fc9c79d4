using System;

namespace Alvanix.rLib
{
	/// <summary>Vertex arrays: a position and a colour per vertex.</summary>
	public class rVerticesP3C
	{
		public rVector3[] Pos;
		public rVector4[] Color;

		public virtual void Create(int num)
		{
			Pos = new rVector3[num];
			Color = new rVector4[num];
		}

		public virtual void Dispose()
		{
			Pos = null;
			Color = null;
		}
	}
}

using System;

namespace Alvanix.rLib
{
	/// <summary>Vertex arrays: a position, a texture coordinate and a colour per vertex.</summary>
	public class rVerticesP3TC : rVerticesP3C
	{
		public rVector2[] Tex;

		public override void Create(int num)
		{
			base.Create(num);
			Tex = new rVector2[num];
		}

		public override void Dispose()
		{
			base.Dispose();
			Tex = null;
		}
	}
}

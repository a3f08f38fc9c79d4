using System;
using System.Collections.Generic;

namespace Alvanix.rLib
{
	/// <summary>
	/// Sprites drawn together through one matrix, with the package's texture and shader where a
	/// sprite has none of its own, and through its camera when it has one.
	/// </summary>
	public class rSpritePackage : IDisposable
	{
		bool _isColor;
		List<rSprite> _sprites = new List<rSprite>();

		public rMatrix4 Matrix = rMatrix4.Identity;
		public rTexture Texture { get; set; }
		public rShader Shader { get; set; }
		public rCamera Camera { get; set; }

		/// <summary>isColor: drawn with the vertex colours (SpriteColorShader) unless Shader says otherwise.</summary>
		public rSpritePackage(bool isColor)
		{
			_isColor = isColor;
		}

		// Locked: the game's finalizers remove sprites from the finalizer thread.
		public void AddSprite(rSprite sprite) { lock (_sprites) _sprites.Add(sprite); }
		public void RemoveSprite(rSprite sprite) { lock (_sprites) _sprites.Remove(sprite); }
		public void RemoveSpriteAll() { lock (_sprites) _sprites.Clear(); }

		public void Render()
		{
			rCamera camera = rGraphics.I.Camera;
			if (Camera != null) rGraphics.I.Camera = Camera;
			rShader shader = Shader ?? (_isColor ? rGraphics.I.SpriteColorShader : rGraphics.I.SpriteShader);
			rGraphics.I.PushMatrix(ref Matrix);
			rSprite[] sprites;
			lock (_sprites) sprites = _sprites.ToArray();
			foreach (rSprite s in sprites)
			{
				s.Draw(s.Shader ?? shader, s.Texture ?? Texture);
			}
			rGraphics.I.PopMatrix();
			if (Camera != null) rGraphics.I.Camera = camera;
		}

		public void Dispose()
		{
			RemoveSpriteAll();
		}
	}
}

using System;
using Sce.PlayStation.Core.Graphics;

namespace Alvanix.rLib
{
	/// <summary>A texture from an image file's bytes or path; the host reads its size, nothing more.</summary>
	public class rTexture : IDisposable
	{
		Texture2D _texture;
		rTextureFilterMode _mag, _min, _mip;

		public rTexture(byte[] bytes, bool mipmap) { _texture = new Texture2D(bytes, mipmap); }
		public rTexture(string path, bool mipmap) { _texture = new Texture2D(rFileManager.I.FullPath(path), mipmap); }
		/// <summary>An empty texture of the given size (a font's glyph sheet).</summary>
		internal rTexture(int width, int height) { _texture = new Texture2D(width, height, false, PixelFormat.Rgba); }

		public int width { get { return _texture.Width; } }
		public int height { get { return _texture.Height; } }

		public void SetFilter(rTextureFilterMode mag, rTextureFilterMode min, rTextureFilterMode mip)
		{
			_mag = mag; _min = min; _mip = mip;
		}

		/// <summary>Binds the texture to a texture unit for the next draws.</summary>
		public void SetTexture(int unit)
		{
			rGraphics.I.Textures[unit] = this;
		}

		public void Dispose()
		{
			_texture.Dispose();
		}
	}
}

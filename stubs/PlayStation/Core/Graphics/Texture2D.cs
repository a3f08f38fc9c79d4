// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;
using System.IO;

namespace Sce.PlayStation.Core.Graphics
{
	/// <summary>A texture keeps only its size; an image file's width and height come from its PNG or JPEG header.</summary>
	public class Texture2D : IDisposable
	{
		public int Width { get; private set; }
		public int Height { get; private set; }

		public Texture2D(string fileName, bool mipmap) : this(File.ReadAllBytes(fileName), mipmap) { }

		public Texture2D(int width, int height, bool mipmap, PixelFormat format) { Width = width; Height = height; }

		public Texture2D(byte[] fileImage, bool mipmap)
		{
			byte[] b = fileImage;
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				// IHDR is the first chunk: big-endian width and height at 16 and 20.
				Width = Big(b, 16, 4);
				Height = Big(b, 20, 4);
				return;
			}
			if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
			{
				// Walks the segments up to a start-of-frame (C0-CF but C4, C8, CC): height at +5, width at +7.
				for (int p = 2; p + 9 <= b.Length && b[p] == 0xFF; p += 2 + Big(b, p + 2, 2))
				{
					int m = b[p + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						Height = Big(b, p + 5, 2);
						Width = Big(b, p + 7, 2);
						return;
					}
				}
			}
			throw new ArgumentException("not a PNG or JPEG image");
		}

		static int Big(byte[] b, int at, int n)
		{
			int v = 0;
			for (int i = 0; i < n; i++) v = (v << 8) | b[at + i];
			return v;
		}

		public void Dispose() { }
	}
}

using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Imaging;

namespace Alvanix.rLib
{
	/// <summary>
	/// A host font of one size with the glyphs of a character list on a sheet (its Texture). Texts
	/// added with AddFontText are drawn by Render; RemoveFontText disposes them.
	/// </summary>
	public class rFont : IDisposable
	{
		List<rFontText> _texts = new List<rFontText>();

		public static rShader FontShader { get; private set; }

		public static void Initialize()
		{
			FontShader = new rShader("shaders/Font.cgx", new string[] { "a_Position", "a_TexCoord", "a_Color" }, new string[] { "WorldViewProj" });
		}

		public static void Destroy()
		{
			FontShader = null;
		}

		internal int Size { get; private set; }
		public rFontMap FontMap { get; private set; }
		public rTexture Texture { get; private set; }
		public rShader Shader { get { return FontShader; } }

		/// <summary>chars: the glyphs to hold (each once; control characters are skipped).</summary>
		public rFont(int size, string chars, rFontStyle style, int textureWidth)
		{
			Size = size;
			FontMap = new rFontMap(new Font(FontAlias.System, size, (FontStyle)style), chars, textureWidth);
			Texture = new rTexture(textureWidth, FontMap.Height);
		}

		public void AddFontText(rFontText text)
		{
			lock (_texts) if (!_texts.Contains(text)) _texts.Add(text);
		}

		public void RemoveFontText(rFontText text)
		{
			text.Dispose();
		}

		/// <summary>Called by rFontText.Dispose.</summary>
		internal void Forget(rFontText text)
		{
			// Locked: the game's finalizers dispose texts from the finalizer thread.
			lock (_texts) _texts.Remove(text);
		}

		public void Render()
		{
			rFontText[] texts;
			lock (_texts) texts = _texts.ToArray();
			foreach (rFontText t in texts)
			{
				t.TextSprite.Render();
			}
		}

		public void Dispose()
		{
			lock (_texts) _texts.Clear();
			Texture.Dispose();
		}
	}
}

// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.HighLevel.UI
{
	/// <summary>An image named by its path; nothing is loaded, since nothing is drawn.</summary>
	public class ImageAsset
	{
		public string Filename { get; private set; }

		public ImageAsset(string filename) { Filename = filename; }
	}
}

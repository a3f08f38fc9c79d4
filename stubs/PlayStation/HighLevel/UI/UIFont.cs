// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.HighLevel.UI
{
	public class UIFont
	{
		public FontAlias Alias { get; private set; }
		public int Size { get; private set; }
		public FontStyle Style { get; private set; }

		public UIFont(FontAlias alias, int size, FontStyle style) { Alias = alias; Size = size; Style = style; }
	}
}

// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.HighLevel.UI
{
	public class Label : Widget
	{
		public string Text { get; set; }
		public UIColor TextColor { get; set; }
		public UIFont Font { get; set; }
		public LineBreak LineBreak { get; set; }
		public HorizontalAlignment HorizontalAlignment { get; set; }
	}
}

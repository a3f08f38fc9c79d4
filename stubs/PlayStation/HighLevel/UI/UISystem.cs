// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.HighLevel.UI
{
	/// <summary>Runs the shown dialogs on the 960x544 screen. Only the top one takes touches: a touch lifted
	/// on one of its visible, enabled buttons presses it. Nothing is drawn.</summary>
	public static class UISystem
	{
		internal static readonly List<Dialog> Dialogs = new List<Dialog>();

		public static void Update(List<TouchData> touchDataList)
		{
			if (Dialogs.Count == 0) return;
			Dialog top = Dialogs[Dialogs.Count - 1];
			foreach (TouchData t in touchDataList)
			{
				if (t.Status != TouchStatus.Up) continue;
				float x = (t.X + 0.5f) * 960f - top.X, y = (t.Y + 0.5f) * 544f - top.Y;
				foreach (Widget w in top.Children)
				{
					Button b = w as Button;
					if (b != null && b.Visible && b.Enabled && b.X <= x && x < b.X + b.Width && b.Y <= y && y < b.Y + b.Height)
					{
						b.Press();
						return;
					}
				}
			}
		}

		public static void Render()
		{
		}
	}
}

// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.HighLevel.UI
{
	public class Button : Widget
	{
		public string Text { get; set; }
		public UIColor TextColor { get; set; }
		public UIFont TextFont { get; set; }
		public bool Enabled { get; set; }

		/// <summary>Raised when a touch is lifted on the button (see UISystem.Update).</summary>
		public event EventHandler<TouchEventArgs> ButtonAction;

		public Button() { Enabled = true; }

		internal void Press()
		{
			if (ButtonAction != null) ButtonAction(this, new TouchEventArgs());
		}
	}
}

// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.HighLevel.UI
{
	/// <summary>A modal window over the screen. Show puts it on top of UISystem's dialogs, Hide takes it off;
	/// effects take no time, so Showing and Hidden are raised at once.</summary>
	public class Dialog : ContainerWidget
	{
		public DialogBackgroundStyle BackgroundStyle { get; set; }
		public ImageAsset CustomBackgroundImage { get; set; }
		public NinePatchMargin CustomBackgroundNinePatchMargin { get; set; }
		public UIColor CustomBackgroundColor { get; set; }
		public Effect ShowEffect { get; set; }
		public Effect HideEffect { get; set; }

		public event EventHandler Showing;
		public event EventHandler Hidden;

		public Dialog(ContainerWidget contentWidget, ContainerWidget headerWidget)
		{
			if (contentWidget != null) AddChildLast(contentWidget);
			if (headerWidget != null) AddChildLast(headerWidget);
		}

		public void Show()
		{
			if (UISystem.Dialogs.Contains(this)) return;
			UISystem.Dialogs.Add(this);
			if (Showing != null) Showing(this, EventArgs.Empty);
		}

		public void Hide()
		{
			if (!UISystem.Dialogs.Remove(this)) return;
			if (Hidden != null) Hidden(this, EventArgs.Empty);
		}
	}
}

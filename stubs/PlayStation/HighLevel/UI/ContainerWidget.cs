// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;
using System.Collections.Generic;

namespace Sce.PlayStation.HighLevel.UI
{
	public class ContainerWidget : Widget
	{
		internal readonly List<Widget> Children = new List<Widget>();

		public void AddChildLast(Widget child) { Children.Add(child); }
	}
}

// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.HighLevel.UI
{
	/// <summary>Keeps its place and size (pixels, relative to its parent) and draws nothing.</summary>
	public class Widget
	{
		public string Name { get; set; }
		public float X { get; private set; }
		public float Y { get; private set; }
		public float Width { get; private set; }
		public float Height { get; private set; }
		public Anchors Anchors { get; set; }
		public bool Visible { get; set; }

		public Widget() { Visible = true; }

		public void SetPosition(float x, float y) { X = x; Y = y; }
		public void SetSize(float width, float height) { Width = width; Height = height; }
	}
}

using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// A touchable area, registered with rTouchController. Collider.rect is in Camera's coordinates.
	/// </summary>
	public class rTouchObject
	{
		public class RectCollider
		{
			public rRect rect;
		}

		public rCamera Camera { get; set; }
		public RectCollider Collider { get; private set; }

		/// <summary>The finger went down on the area.</summary>
		public event Action<rTouchControllData> OnTouchDownEvent;
		/// <summary>The finger stays on the area (every frame after the one it went down in).</summary>
		public event Action<rTouchControllData> OnTouchSlideEvent;
		/// <summary>The finger left the screen over the area.</summary>
		public event Action<rTouchControllData> OnTouchUpEvent;

		public rTouchObject()
		{
			Collider = new RectCollider();
		}

		void Raise(Action<rTouchControllData> ev, rTouchControllData data)
		{
			if (ev != null) ev(data);
		}

		internal void Down(rTouchControllData data) { Raise(OnTouchDownEvent, data); }
		internal void Slide(rTouchControllData data) { Raise(OnTouchSlideEvent, data); }
		internal void Up(rTouchControllData data) { Raise(OnTouchUpEvent, data); }
	}
}

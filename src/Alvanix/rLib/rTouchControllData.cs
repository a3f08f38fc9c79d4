using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// What a touch event hands its handler: the touched object and the touch.
	/// </summary>
	public class rTouchControllData
	{
		public struct Touch
		{
			/// <summary>Screen pixels, top-left origin.</summary>
			public rVector2 position;
		}

		public rTouchObject target;
		public Touch touch;
	}
}

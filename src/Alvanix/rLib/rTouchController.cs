using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Input;

namespace Alvanix.rLib
{
	/// <summary>
	/// Reads the touch screen once a frame and hands each touch to the registered objects under it.
	/// </summary>
	public class rTouchController
	{
		static rTouchController _instance;
		public static rTouchController I
		{
			get
			{
				if (_instance == null) _instance = new rTouchController();
				return _instance;
			}
		}

		// Objects are also removed by finalizers, on another thread.
		readonly List<rTouchObject> _objects = new List<rTouchObject>();

		/// <summary>A finger went down this frame.</summary>
		public bool IsTouchNow { get; private set; }

		public void Regist(rTouchObject obj)
		{
			lock (_objects) if (!_objects.Contains(obj)) _objects.Add(obj);
		}

		public void Remove(rTouchObject obj)
		{
			lock (_objects) _objects.Remove(obj);
		}

		public void Update()
		{
			IsTouchNow = false;
			rVector2 screen = rGraphics.I.ScreenSize;
			foreach (TouchData t in Touch.GetData(0))
			{
				IsTouchNow |= t.Status == TouchStatus.Down;
				rTouchControllData data = new rTouchControllData();
				data.touch.position = new rVector2((t.X + 0.5f) * screen.x, (t.Y + 0.5f) * screen.y);
				rTouchObject[] objects;
				lock (_objects) objects = _objects.ToArray();
				foreach (rTouchObject obj in objects)
				{
					if (!Hit(obj.Camera, obj.Collider.rect, data.touch.position)) continue;
					data.target = obj;
					if (t.Status == TouchStatus.Down) obj.Down(data);
					else if (t.Status == TouchStatus.Move) obj.Slide(data);
					else if (t.Status == TouchStatus.Up) obj.Up(data);
				}
			}
		}

		/// <summary>Whether the screen point lies in rect, which is in camera's coordinates.</summary>
		internal static bool Hit(rCamera camera, rRect rect, rVector2 pos)
		{
			rRect r = camera.AllMatrix.TransformPoint(rect);
			return r.x <= pos.x && pos.x < r.x + r.width && r.y <= pos.y && pos.y < r.y + r.height;
		}
	}
}

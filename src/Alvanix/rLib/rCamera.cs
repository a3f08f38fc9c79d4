using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// An orthographic camera: the box it sees (left, right, bottom, top, near, far) and the viewport
	/// on the screen it is shown in. With top below bottom in value, y runs down the screen.
	/// </summary>
	public class rCamera
	{
		float _left, _right, _bottom, _top;

		public float Near { get; private set; }
		public float Far { get; private set; }
		/// <summary>Screen pixels (top-left origin) the camera draws to; zero width means the whole screen.</summary>
		public rRecti Viewport { get; set; }

		/// <summary>x, y are the left and top edges.</summary>
		public rRect OrthoRect { get { return new rRect(_left, _top, _right - _left, _bottom - _top); } }

		public void SetOrthographic(float left, float right, float bottom, float top, float near, float far)
		{
			_left = left; _right = right; _bottom = bottom; _top = top;
			Near = near; Far = far;
		}

		public void Translate(float x, float y, float z)
		{
			_left += x; _right += x; _bottom += y; _top += y;
			Near += z; Far += z;
		}

		/// <summary>Camera coordinates to screen pixels, top-left origin.</summary>
		public rMatrix4 AllMatrix
		{
			get
			{
				rRecti v = Viewport;
				if (v.width == 0) v = new rRecti(0, 0, rGraphics.I.width, rGraphics.I.height);
				rMatrix4 m = rMatrix4.Identity;
				m.M11 = v.width / (_right - _left);
				m.M22 = v.height / (_bottom - _top);
				m.M41 = v.x - _left * m.M11;
				m.M42 = v.y - _top * m.M22;
				return m;
			}
		}
	}
}

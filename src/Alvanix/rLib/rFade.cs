using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// A rect in one colour laid over the screen. FadeOut covers it over the given seconds, FadeIn
	/// uncovers it; Update moves the fade on.
	/// </summary>
	public class rFade : rIRenderer
	{
		rRect _rect;
		float _level, _from, _to, _time, _elapsed;

		public rVector4 Color { get; set; }
		public float Depth { get; set; }
		public bool IsBusy { get { return _elapsed < _time; } }
		/// <summary>Fully covered.</summary>
		public bool IsFadeOut { get { return _level >= 1; } }

		public rFade(float x, float y, float width, float height, rVector4 color)
		{
			_rect = new rRect(x, y, width, height);
			Color = color;
		}

		public void FadeOut(float time) { Start(1, time); }
		public void FadeIn(float time) { Start(0, time); }

		void Start(float to, float time)
		{
			_from = _level;
			_to = to;
			_time = time;
			_elapsed = 0;
			if (time <= 0) _level = to;
		}

		public void Update(float delta)
		{
			if (!IsBusy) return;
			_elapsed = Math.Min(_elapsed + delta, _time);
			_level = _from + (_to - _from) * _elapsed / _time;
		}

		public void Render()
		{
			if (_level <= 0) return;
			rVector4 c = Color;
			c.A = _level;
			rGraphics.I.PushRenderState();
			rGraphics.I.AlphaBlend = true;
			rGraphicsUtil2D.FillRect(_rect, Depth, c);
			rGraphics.I.PopRenderState();
		}
	}
}

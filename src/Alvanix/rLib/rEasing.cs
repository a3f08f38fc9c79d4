using System;
using System.Collections.Generic;

namespace Alvanix.rLib
{
	/// <summary>
	/// A value eased from one number to another over a time, with more easings chained after it
	/// (AddEasing). Add advances it whether or not it was started; Start and Stop drive IsExecuting.
	/// </summary>
	public class rEasing
	{
		float _time, _from, _to;
		int _loop = 1, _count;
		bool _end = true;
		List<rEasing> _chain = new List<rEasing>();

		public rEasing() : this(EasingType.Linear) { }
		public rEasing(EasingType type) { Type = type; }

		public EasingType Type { get; private set; }
		/// <summary>Time since the start, over the whole chain.</summary>
		public float Time { get; set; }
		public bool IsExecuting { get; private set; }
		public bool IsEnd { get { return _end; } }

		public void SetEaseType(EasingType type) { Type = type; }

		/// <summary>From "from" to "to" in "time" seconds; loop is the number of runs of the chain, -1 for ever.</summary>
		public void Set(float time, float from, float to, int loop = 1)
		{
			_time = time; _from = from; _to = to; _loop = loop;
			Time = 0; _count = 0; _end = false;
		}

		public void AddEasing(rEasing ease) { _chain.Add(ease); }

		public void Start() { Time = 0; _count = 0; _end = false; IsExecuting = true; }
		public void Stop() { _end = true; IsExecuting = false; }
		public void Clear() { _chain.Clear(); Time = 0; Stop(); }

		/// <summary>Advances by dt seconds; false once the chain has ended.</summary>
		public bool Add(float dt)
		{
			if (_end) return false;
			Time += dt;
			float total = _time;
			foreach (var e in _chain) total += e._time;
			if (Time >= total) {
				if (_loop < 0 || ++_count < _loop) Time = 0 < total ? Time % total : 0;
				else { Time = total; Stop(); }
			}
			return !_end;
		}

		public float Current {
			get {
				float t = Time;
				rEasing e = this;
				for (int i = 0; i < _chain.Count && t >= e._time; i++) {
					t -= e._time;
					e = _chain[i];
				}
				return e.Value(t);
			}
		}

		float Value(float t)
		{
			float r = _time <= 0 || t >= _time ? 1 : t / _time;
			if (Type == EasingType.Shake)
				return r >= 1 ? _to : (_from + (_to - _from) * r) * ((int)(t * 30) % 2 == 0 ? 1 : -1);
			return _from + (_to - _from) * Curve(Type, r);
		}

		static float Curve(EasingType type, float r)
		{
			switch (type) {
			case EasingType.Quad_In: return r * r;
			case EasingType.QuadOut: return 1 - (1 - r) * (1 - r);
			case EasingType.QuartOut: return 1 - (float)Math.Pow(1 - r, 4);
			case EasingType.Cubic_InOut: return r < 0.5f ? 4 * r * r * r : 1 - (float)Math.Pow(2 - 2 * r, 3) / 2;
			case EasingType.Sin_InOut: return (1 - (float)Math.Cos(Math.PI * r)) / 2;
			case EasingType.EaseOutSine: return (float)Math.Sin(Math.PI * r / 2);
			case EasingType.Boomerang: return 1 + 2.70158f * (float)Math.Pow(r - 1, 3) + 1.70158f * (r - 1) * (r - 1);
			default: return r;
			}
		}
	}
}

using System;
using Sce.PlayStation.Core.Input;

namespace Alvanix.rLib
{
	/// <summary>
	/// The game pad, read once a frame by Update.
	/// </summary>
	public class rInputPad : rIBasicInput
	{
		const float RepeatDelay = 0.4f;
		const float RepeatInterval = 0.1f;
		const int ButtonNum = 12;

		float[] _hold = new float[ButtonNum];
		float[] _next = new float[ButtonNum];

		/// <summary>Buttons pressed this frame.</summary>
		public rPadState Trig { get; private set; }
		/// <summary>Buttons held.</summary>
		public rPadState Scan { get; private set; }
		/// <summary>Buttons released this frame.</summary>
		public rPadState Free { get; private set; }
		/// <summary>Buttons pressed this frame, and held ones every RepeatInterval after RepeatDelay.</summary>
		public rPadState Repeat { get; private set; }
		/// <summary>Set when this frame's input has been consumed; cleared by Update.</summary>
		public bool Used { get; set; }
		public float analogLeftX { get; private set; }
		public float analogLeftY { get; private set; }
		public float AnalogRightX { get; private set; }
		public float AnalogRightY { get; private set; }

		public void Update(float delta)
		{
			GamePadData data = GamePad.GetData(0);
			Scan = (rPadState)data.Buttons;
			Trig = (rPadState)data.ButtonsDown;
			Free = (rPadState)data.ButtonsUp;
			analogLeftX = data.AnalogLeftX;
			analogLeftY = data.AnalogLeftY;
			AnalogRightX = data.AnalogRightX;
			AnalogRightY = data.AnalogRightY;

			rPadState repeat = Trig;
			for (int i = 0; i < ButtonNum; i++)
			{
				rPadState btn = (rPadState)(1 << i);
				// On the release frame the hold time stays, so a tap (Free + short hold) can be told apart.
				if ((Trig & btn) != 0 || ((Scan | Free) & btn) == 0)
				{
					_hold[i] = 0;
					_next[i] = RepeatDelay;
				}
				else if ((Scan & btn) != 0 && _next[i] <= (_hold[i] += delta))
				{
					repeat |= btn;
					_next[i] += RepeatInterval;
				}
			}
			Repeat = repeat;
			Used = false;
		}

		/// <summary>Seconds the longest held of the buttons has been held, also on its release frame (0 when none is).</summary>
		public float GetHoldTime(rPadState btn)
		{
			float time = 0;
			for (int i = 0; i < ButtonNum; i++)
			{
				if (((int)btn & (1 << i)) != 0 && ((Scan | Free) & (rPadState)(1 << i)) != 0) time = Math.Max(time, _hold[i]);
			}
			return time;
		}

		bool IsBasic(rPadState btn) { return !Used && ((Trig | Repeat) & btn) != 0; }
		public bool IsUp() { return IsBasic(rPadState.DPadUp); }
		public bool IsDown() { return IsBasic(rPadState.DPadDown); }
		public bool IsLeft() { return IsBasic(rPadState.DPadLeft); }
		public bool IsRight() { return IsBasic(rPadState.DPadRight); }
		public bool IsDecide() { return IsBasic(rPadState.Circle); }
		public bool IsCancel() { return IsBasic(rPadState.Cross); }
	}
}

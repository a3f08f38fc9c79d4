using System;

namespace Alvanix.rLib.Debug
{
	/// <summary>
	/// An int between min and max; Left/Right change it by step.
	/// </summary>
	public class rIntValue : rLabel
	{
		readonly int _min, _max, _step;

		/// <summary>Runs when the window opens, to set Value.</summary>
		public event Action<rIntValue> InitEv;

		public rIntValue(string name, int min, int max, int step = 1) : base(name)
		{
			_min = min;
			_max = max;
			_step = step;
			Value = min;
		}

		internal override void Init()
		{
			if (InitEv != null) InitEv(this);
		}

		internal override void Change(int dir)
		{
			Value = Math.Max(_min, Math.Min(_max, Convert.ToInt32(Value) + dir * _step));
			Changed();
		}
	}
}

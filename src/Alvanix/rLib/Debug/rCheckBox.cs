using System;

namespace Alvanix.rLib.Debug
{
	/// <summary>
	/// A bool; Left, Right or Decide turn it over.
	/// </summary>
	public class rCheckBox : rLabel
	{
		public rCheckBox(string name, bool value) : base(name)
		{
			Value = value;
		}

		internal override void Change(int dir)
		{
			Value = !(bool)Value;
			Changed();
		}

		internal override void Decide()
		{
			Change(1);
			base.Decide();
		}
	}
}

using System;
using System.Collections.Generic;

namespace Alvanix.rLib.Debug
{
	/// <summary>
	/// A choice among names (strings, or an enum's member names); Value is the index of the one chosen.
	/// </summary>
	public class rComboBox : rLabel
	{
		List<string> _items;

		public rComboBox(string name, IEnumerable<string> items) : base(name)
		{
			ResetCombo(items);
		}

		public rComboBox(string name, Type enumType) : this(name, Enum.GetNames(enumType))
		{
		}

		/// <summary>Puts other names in, the first one chosen.</summary>
		public void ResetCombo(IEnumerable<string> items)
		{
			_items = new List<string>(items);
			Value = 0;
		}

		public void ResetCombo(Type enumType)
		{
			ResetCombo(Enum.GetNames(enumType));
		}

		internal override void Change(int dir)
		{
			if (_items.Count == 0) return;
			Value = ((int)Value + dir + _items.Count) % _items.Count;
			Changed();
		}
	}
}

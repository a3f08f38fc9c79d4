using System;
using System.Collections.Generic;

namespace Alvanix.rLib.Debug
{
	/// <summary>
	/// A debug window: a list of lines, which may be windows themselves (Decide opens one, Cancel closes
	/// it). Drawn as plain panels with the cursor line blinking; there is no debug font.
	/// </summary>
	public class rWindow : rLabel
	{
		const float Width = 240f, LineHeight = 24f;

		readonly List<rLabel> _items = new List<rLabel>();
		int _cursor;
		rWindow _sub;
		float _time;

		public bool IsOpen { get; private set; }

		public rWindow(string name) : base(name)
		{
		}

		public void Add(rLabel item)
		{
			Insert(_items.Count, item);
		}

		public void Insert(int index, rLabel item)
		{
			item.RemoveFromParent();
			item.Parent = this;
			_items.Insert(index, item);
		}

		internal void Remove(rLabel item)
		{
			_items.Remove(item);
			item.Parent = null;
			if (_sub == item) _sub = null;
		}

		/// <summary>The line named name, or null.</summary>
		public rLabel Find(string name)
		{
			return _items.Find(item => item.Name == name);
		}

		public void Open()
		{
			IsOpen = true;
			_sub = null;
			foreach (rLabel item in _items) item.Init();
		}

		public void Close()
		{
			if (_sub != null) _sub.Close();
			_sub = null;
			IsOpen = false;
		}

		internal override void Decide()
		{
			base.Decide();
			Open();
		}

		/// <summary>Takes the input, in the innermost open window.</summary>
		public void Controll(rIBasicInput input)
		{
			if (_sub != null && _sub.IsOpen)
			{
				_sub.Controll(input);
				return;
			}
			_sub = null;
			if (input.IsCancel())
			{
				Close();
				return;
			}
			if (_items.Count == 0) return;
			if (input.IsUp()) _cursor += _items.Count - 1;
			if (input.IsDown()) _cursor++;
			_cursor %= _items.Count;
			rLabel item = _items[_cursor];
			if (input.IsLeft()) item.Change(-1);
			if (input.IsRight()) item.Change(1);
			if (input.IsDecide())
			{
				item.Decide();
				_sub = item as rWindow;
			}
		}

		public void Update(float delta)
		{
			_time = (_time + delta) % 1f;
			if (_sub != null) _sub.Update(delta);
		}

		public void Render()
		{
			if (IsOpen) Render(16f, 16f);
		}

		void Render(float x, float y)
		{
			rGraphicsUtil2D.FillRect(x, y, 0, Width, LineHeight * Math.Max(1, _items.Count), new rVector4(0f, 0f, 0f, 0.75f));
			if (_time < 0.5f) rGraphicsUtil2D.FillRect(x, y + LineHeight * _cursor, 0, Width, LineHeight, new rVector4(1f, 1f, 1f, 0.3f));
			if (_sub != null && _sub.IsOpen) _sub.Render(x + Width, y + LineHeight * _cursor);
		}

		public override void Dispose()
		{
			Close();
			foreach (rLabel item in _items) item.Dispose();
		}
	}
}

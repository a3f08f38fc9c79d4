using System;

namespace Alvanix.rLib.Debug
{
	/// <summary>
	/// A line of a debug window: a label that runs ActionEv when chosen (Decide). The value widgets build
	/// on it; Left/Right change their Value and run ChangeEv.
	/// </summary>
	public class rLabel : IDisposable
	{
		public string Name { get; private set; }
		public rWindow Parent { get; internal set; }
		public object Value { get; set; }

		public event Action<rLabel> ActionEv;
		public event Action<rLabel> ChangeEv;

		public rLabel(string name)
		{
			Name = name;
		}

		/// <summary>The window holding the line opens.</summary>
		internal virtual void Init() { }

		internal virtual void Decide()
		{
			if (ActionEv != null) ActionEv(this);
		}

		/// <summary>Left (-1) or Right (1) on the line.</summary>
		internal virtual void Change(int dir) { }

		protected void Changed()
		{
			if (ChangeEv != null) ChangeEv(this);
		}

		public void RemoveFromParent()
		{
			if (Parent != null) Parent.Remove(this);
		}

		public virtual void Dispose() { }
	}
}

using System;
using System.Collections.Generic;

namespace Alvanix.rLib
{
	/// <summary>
	/// Renderers drawn in priority order, lowest first (so higher ones end up on top); equal
	/// priorities keep the order they were registered in. With a Camera set, the layer draws
	/// through it and puts the previous camera back.
	/// </summary>
	public class rRenderLayer : rIRenderer, IDisposable
	{
		struct Entry
		{
			public rIRenderer Renderer;
			public int Priority;
			public string Name;
		}

		List<Entry> _entries = new List<Entry>();

		public string Name { get; private set; }
		public rCamera Camera { get; set; }

		public rRenderLayer(string name = "")
		{
			Name = name;
		}

		public void Regist(rIRenderer renderer, int priority, string name)
		{
			lock (_entries)
			{
				int i = _entries.FindLastIndex(e => e.Priority <= priority) + 1;
				_entries.Insert(i, new Entry { Renderer = renderer, Priority = priority, Name = name });
			}
		}

		public void Remove(rIRenderer renderer)
		{
			// Locked: the game's finalizers remove renderers from the finalizer thread.
			lock (_entries) _entries.RemoveAll(e => e.Renderer == renderer);
		}

		public void RemoveAll()
		{
			lock (_entries) _entries.Clear();
		}

		public void Render()
		{
			rCamera camera = rGraphics.I.Camera;
			if (Camera != null) rGraphics.I.Camera = Camera;
			// A renderer may register or remove others while drawing, so a copy is walked.
			Entry[] entries;
			lock (_entries) entries = _entries.ToArray();
			foreach (Entry e in entries)
			{
				e.Renderer.Render();
			}
			if (Camera != null) rGraphics.I.Camera = camera;
		}

		public void Dispose()
		{
			RemoveAll();
		}
	}
}

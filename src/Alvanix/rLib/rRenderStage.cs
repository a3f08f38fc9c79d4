using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// A renderer with child renderers drawn in priority order. RenderThis draws the children; a
	/// derived stage draws its own parts around base.RenderThis().
	/// </summary>
	public class rRenderStage : rIRenderer
	{
		rRenderLayer _children;

		public rRenderStage(string name)
		{
			_children = new rRenderLayer(name);
		}

		public void Regist(rIRenderer renderer, int priority)
		{
			_children.Regist(renderer, priority, _children.Name);
		}

		public void Render()
		{
			RenderThis();
		}

		protected virtual void RenderThis()
		{
			_children.Render();
		}

		public virtual void Dispose()
		{
			_children.Dispose();
		}
	}
}

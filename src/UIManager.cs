using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;

namespace JaldaVel
{
	/// <summary>
	/// Hosts the platform UI toolkit (the dialogs): while enabled it gets the touches and draws
	/// last, over the game.
	/// </summary>
	public class UIManager
	{
		public bool IsEnable { get; set; }

		public void Update(float delta)
		{
			if (IsEnable) UISystem.Update(Touch.GetData(0));
		}

		public void Render()
		{
			if (IsEnable) UISystem.Render();
		}
	}
}

using System;

namespace JaldaVel
{
	/// <summary>
	/// The step of the cooking menu after a recipe is chosen. When it closes, IsDecided tells
	/// whether to cook and IsSuccess whether the dish succeeds.
	/// </summary>
	public interface ICookingMenu : IMenuWindow
	{
		bool IsDecided { get; }
		bool IsSuccess { get; }
		SimpleTextMenu ExplainWindow { get; set; }
	}
}

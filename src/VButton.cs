namespace JaldaVel
{
	/// <summary>
	/// Virtual pad buttons. VirtualPad gives each one the pad bit 1 &lt;&lt; ordinal unless it remaps
	/// it, so the first twelve follow rPadState's bit order (d-pad, Square, Cross, Circle,
	/// Triangle, L, R, Start, Select) and Multi shares Square; the rest are set only by the touch UI.
	/// At most 32 members.
	/// </summary>
	public enum VButton
	{
		Left,
		Up,
		Right,
		Down,
		Shoot,		// Square
		Cancel,		// Cross
		Attack,		// Circle
		Menu,		// Triangle
		FixCross,	// L
		Dash,		// R
		Start,
		Sort,		// Select

		Search,
		Back,
		Fix,
		Step,
		AutoTurn,
		Decide,
		NUMPAD0,
		NUMPAD1,
		NUMPAD2,
		NUMPAD3,
		NUMPAD4,
		NUMPAD5,
		NUMPAD6,
		NUMPAD7,
		NUMPAD8,
		NUMPAD9,
		NUMPAD10,
		Multi = Shoot,	// Square: marks rows in the warehouse lists
	}
}

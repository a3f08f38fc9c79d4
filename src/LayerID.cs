namespace JaldaVel
{
	/// <summary>
	/// Root-layer numbers passed to Regist (the root layer draws in ascending number).
	/// </summary>
	public static class LayerID
	{
		public const int Dungeon = 4;
		public const int Menu = 4;
		public const int UIMenu = 5;
	}
}

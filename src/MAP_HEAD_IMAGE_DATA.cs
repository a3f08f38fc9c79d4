namespace JaldaVel
{
	/// <summary>
	/// One chip of a map head: the chip sheet (0-7) and the 24-pixel cell in it.
	/// </summary>
	internal struct MAP_HEAD_IMAGE_DATA
	{
		public byte ImageID;
		public byte Pos;
	}
}

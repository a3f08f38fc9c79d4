namespace JaldaVel
{
	/// <summary>
	/// The two leading bytes of Map/mef/_map.head.
	/// </summary>
	internal struct MAP_HEAD_HEADER
	{
		public byte Version;
		public byte HeaderCount;
	}
}

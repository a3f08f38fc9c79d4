using System;

namespace JaldaVel.Data
{
	/// <summary>
	/// Row index into Chapman.dat; negative means no chapman.
	/// </summary>
	public enum ChapmanID
	{
		None = -1,
	}
}

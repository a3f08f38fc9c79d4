using System;

namespace JaldaVel.Data
{
	/// <summary>Where a Resource.dat record's file lies.</summary>
	public enum BindType
	{
		None = 0,	// a loose file under Resources/
		Bind = 1,	// inside the container named by BindName
	}
}

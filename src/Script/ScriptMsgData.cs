/*
 * Enums classifying message text pieces; HeroName is the only TextEtcID entry.
 */
using JaldaVel.Data;

namespace JaldaVel.Script
{
	public enum TextType
	{
		TxtNumber,
		TxtVariable,
		TxtString,
		TxtEtc,

		Max,
	}

	public enum TextEtcID
	{
		HeroName = 0,
		Max = 1,
	}
}

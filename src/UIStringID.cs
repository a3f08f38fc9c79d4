using System;

namespace JaldaVel
{
	/// <summary>
	/// An entry of UIStringTable's rows: Cancel, OK, Tweet, PIN prompt, message prompt, default
	/// message.
	/// </summary>
	public enum UIStringID
	{
		RESID_CANCEL = 0,
		RESID_TWEET = 2,
		RESID_INPUT_MESSAGE = 4,
		RESID_DEFAULT_MESSAGE = 5,
	}
}

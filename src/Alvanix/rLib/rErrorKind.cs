using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// Why a store step failed (riPurchase.GetErrorID).
	/// </summary>
	public enum rErrorKind
	{
		NONE = 0,
		APP_CLOSED,
		CONNECT_FAILED,
		BILLING_NOT_COMPLETE,
	}
}

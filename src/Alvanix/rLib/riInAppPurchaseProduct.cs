using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// A store product and the user's tickets for it.
	/// </summary>
	public interface riInAppPurchaseProduct
	{
		string Label { get; }
		string Name { get; }
		/// <summary>Formatted by the store.</summary>
		string Price { get; }
		bool IsConsumable { get; }
		bool IsTicketValid { get; }
		int ConsumableTicketCount { get; }
	}
}

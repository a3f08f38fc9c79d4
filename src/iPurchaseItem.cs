using System;

namespace JaldaVel
{
	/// <summary>
	/// A store product as the game's shop lists it.
	/// </summary>
	public interface iPurchaseItem
	{
		/// <summary>Formatted by the store.</summary>
		string Price { get; }
		string Name { get; }
		/// <summary>The store's product label, e.g. "JWL001".</summary>
		string Label { get; }
		bool IsConsume { get; }
		/// <summary>A non-consumable the user already owns.</summary>
		bool IsPurchased { get; }
	}
}

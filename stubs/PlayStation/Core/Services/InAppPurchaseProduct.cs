// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;

namespace Sce.PlayStation.Core.Services
{
	/// <summary>A product of the app in the store, with the user's tickets for it.</summary>
	public class InAppPurchaseProduct
	{
		public string Label { get; private set; }
		public string Name { get; private set; }
		/// <summary>Formatted by the store.</summary>
		public string Price { get; private set; }
		public bool IsConsumable { get; private set; }
		public bool TicketIsValid { get { return 0 < ConsumableTicketCount; } }
		public int ConsumableTicketCount { get; internal set; }

		internal InAppPurchaseProduct(string label, string name, string price, bool consumable)
		{
			Label = label;
			Name = name;
			Price = price;
			IsConsumable = consumable;
		}
	}
}

// Stand-in for the PlayStation Mobile SDK (PSM): only what the game and its engine library call.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.Core.Services
{
	/// <summary>
	/// The store's in-app purchase dialog. It knows the app's seven consumable products (JWL001 to JWL007),
	/// answers each command at once, completes no purchase and holds no tickets: the game stays unpaid.
	/// Only a test's own call to SetPaid lets a purchase complete.
	/// </summary>
	public class InAppPurchaseDialog : IDisposable
	{
		static readonly string[] _labels = { "JWL001", "JWL002", "JWL003", "JWL004", "JWL005", "JWL006", "JWL007" };
		// The user's account, kept across dialogs: tickets held, and purchases a test has paid for.
		static readonly Dictionary<string, int> _tickets = new Dictionary<string, int>();
		static readonly Dictionary<string, int> _paid = new Dictionary<string, int>();

		public CommonDialogState State { get; private set; }
		/// <summary>The products of the last GetProductInfo, with the tickets as last reported.</summary>
		public List<InAppPurchaseProduct> ProductList { get; private set; }

		public InAppPurchaseDialog()
		{
			ProductList = new List<InAppPurchaseProduct>();
		}

		/// <summary>Test only: the next purchase of the product completes and gives one ticket.</summary>
		public static void SetPaid(string label)
		{
			_paid[label] = Count(_paid, label) + 1;
		}

		/// <summary>Lists the asked products that the app has (labels null: all of them).</summary>
		public void GetProductInfo(string[] labels)
		{
			ProductList.Clear();
			foreach (string label in labels ?? _labels)
			{
				if (Array.IndexOf(_labels, label) >= 0) ProductList.Add(new InAppPurchaseProduct(label, label, "0", true));
			}
			State = CommonDialogState.Finished;
		}

		public void GetTicketInfo()
		{
			foreach (InAppPurchaseProduct p in ProductList) p.ConsumableTicketCount = Count(_tickets, p.Label);
			State = CommonDialogState.Finished;
		}

		/// <summary>Not completed, unless a test paid for it: then the product gets a ticket.</summary>
		public void Purchase(string label)
		{
			if (Count(_paid, label) > 0)
			{
				_paid[label]--;
				_tickets[label] = Count(_tickets, label) + 1;
			}
			GetTicketInfo();
		}

		/// <summary>Uses up one ticket of the product, if it has one.</summary>
		public void Consume(string label)
		{
			if (Count(_tickets, label) > 0) _tickets[label]--;
			GetTicketInfo();
		}

		public void Dispose()
		{
			State = CommonDialogState.Stopped;
		}

		static int Count(Dictionary<string, int> d, string label)
		{
			int n;
			return d.TryGetValue(label, out n) ? n : 0;
		}
	}
}

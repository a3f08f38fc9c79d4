using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// The in-app purchase service. Store steps run one at a time; Update reports their results
	/// through the callbacks given to the implementation.
	/// </summary>
	public interface riPurchase : IDisposable
	{
		rErrorKind GetErrorID();
		string GetErrorMessage();
		void InitError();

		int GetProductNum();
		riInAppPurchaseProduct GetProduct(int index);
		/// <summary>Starts the purchase of product index; false when a step is running.</summary>
		bool Purchase(int index);
		/// <summary>Starts using up one ticket of product index; false when a step is running or it has none.</summary>
		bool Consume(int index);

		/// <summary>True while a store step runs.</summary>
		bool CheckBusyDialog();
		/// <summary>Queues a product query (labels null: every product); StartDialog runs the queue.</summary>
		void OnGetProductInfo(string[] labels);
		/// <summary>Queues a ticket query; StartDialog runs the queue.</summary>
		void OnGetTicketInfo();
		void StartDialog();

		void Update();
	}
}

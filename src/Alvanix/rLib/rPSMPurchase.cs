/*
 * Runs the host's purchase dialog one request at a time. Product-info and ticket-info requests are
 * queued, and StartDialog starts one when the dialog is idle; Purchase and Consume start at once
 * but are refused while any request runs. Update must be called each frame: once the dialog stops
 * running, it ends the step. It judges a purchase or consume by comparing the product's ticket
 * count with the count noted at its start, then reports through a callback or records an error,
 * and starts the next queued request.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Services;

namespace Alvanix.rLib
{
	/// <summary>
	/// riPurchase over the host's in-app purchase dialog. A purchase or consume is judged by the
	/// product's tickets once the dialog has finished.
	/// </summary>
	public class rPSMPurchase : riPurchase
	{
		/// <summary>
		/// The request the dialog is working on; None means idle and lets a new one start.
		/// </summary>
		enum Step
		{
			None,
			ProductInfo,
			TicketInfo,
			Purchase,
			Consume,
		}

		class Product : riInAppPurchaseProduct
		{
			public InAppPurchaseProduct Host;

			public string Label { get { return Host.Label; } }
			public string Name { get { return Host.Name; } }
			public string Price { get { return Host.Price; } }
			public bool IsConsumable { get { return Host.IsConsumable; } }
			public bool IsTicketValid { get { return Host.TicketIsValid; } }
			public int ConsumableTicketCount { get { return Host.ConsumableTicketCount; } }
		}

		InAppPurchaseDialog _dialog = new InAppPurchaseDialog();
		List<Product> _products = new List<Product>();
		/// <summary>
		/// Info requests waiting for the dialog; Purchase and Consume never enter this queue.
		/// </summary>
		Queue<Step> _queue = new Queue<Step>();
		string[] _labels;
		Step _step = Step.None;
		Product _target;
		/// <summary>
		/// The product's ticket count noted by Begin and compared once the dialog finishes.
		/// </summary>
		int _ticketCount;
		rErrorKind _error = rErrorKind.NONE;
		string _errorMessage = "";
		Action<riInAppPurchaseProduct> _onPurchased;
		Action<riInAppPurchaseProduct, int> _onConsumed;

		/// <param name="onPurchased">A purchase completed.</param>
		/// <param name="onConsumed">Tickets of a product were used up (the product, how many).</param>
		public rPSMPurchase(Action<riInAppPurchaseProduct> onPurchased, Action<riInAppPurchaseProduct, int> onConsumed)
		{
			_onPurchased = onPurchased;
			_onConsumed = onConsumed;
		}

		public rErrorKind GetErrorID() { return _error; }
		public string GetErrorMessage() { return _errorMessage; }

		public void InitError()
		{
			_error = rErrorKind.NONE;
			_errorMessage = "";
		}

		public int GetProductNum() { return _products.Count; }
		public riInAppPurchaseProduct GetProduct(int index) { return _products[index]; }

		public bool Purchase(int index)
		{
			if (_step != Step.None)
			{
				return false;
			}
			Begin(Step.Purchase, _products[index]);
			_dialog.Purchase(_target.Label);
			return true;
		}

		/// <summary>
		/// Refused while busy or when the product has no consumable tickets left.
		/// </summary>
		public bool Consume(int index)
		{
			if (_step != Step.None || _products[index].ConsumableTicketCount <= 0)
			{
				return false;
			}
			Begin(Step.Consume, _products[index]);
			_dialog.Consume(_target.Label);
			return true;
		}

		public bool CheckBusyDialog() { return _step != Step.None; }

		public void OnGetProductInfo(string[] labels)
		{
			_labels = labels;
			_queue.Enqueue(Step.ProductInfo);
		}

		public void OnGetTicketInfo() { _queue.Enqueue(Step.TicketInfo); }

		public void StartDialog()
		{
			if (_step == Step.None && _queue.Count > 0)
			{
				_step = _queue.Dequeue();
				// Only ProductInfo uses the labels, taken from the latest OnGetProductInfo call.
				if (_step == Step.ProductInfo) _dialog.GetProductInfo(_labels);
				else _dialog.GetTicketInfo();
			}
		}

		public void Update()
		{
			if (_step == Step.None || _dialog.State == CommonDialogState.Running)
			{
				return;
			}
			Step step = _step;
			// Cleared before the callbacks run, so a callback can start a new purchase or consume.
			_step = Step.None;
			switch (step)
			{
			case Step.ProductInfo:
				_products = _dialog.ProductList.ConvertAll(p => new Product { Host = p });
				break;
			case Step.Purchase:
				// A consumable counts as bought when its tickets rose, e.g. 2 at Begin and 3 now;
				// any other product needs a valid ticket.
				if (_target.IsConsumable ? _ticketCount < _target.ConsumableTicketCount : _target.IsTicketValid) _onPurchased(_target);
				else Fail("The purchase was not completed.");
				break;
			case Step.Consume:
				// The number used is the drop in count, e.g. 3 at Begin and 1 now reports 2.
				if (_target.ConsumableTicketCount < _ticketCount) _onConsumed(_target, _ticketCount - _target.ConsumableTicketCount);
				else Fail("The ticket could not be used.");
				break;
			}
			// Starts the next queued info request if nothing else has taken the dialog.
			StartDialog();
		}

		public void Dispose()
		{
			_dialog.Dispose();
		}

		void Begin(Step step, Product target)
		{
			_step = step;
			_target = target;
			_ticketCount = target.ConsumableTicketCount;
		}

		void Fail(string message)
		{
			_error = rErrorKind.BILLING_NOT_COMPLETE;
			_errorMessage = message;
		}
	}
}

using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Buys one in-app product through IAPs and ends with the store's answer. A receipt is handed
	/// by IAPs itself to the server for validation (Cmd_validateIAP, handed to OnValidationQueued
	/// as it is sent) and granted there; a cancel or a store failure is reported to the callbacks.
	/// The Android store has no parental refusal of its own, so OnDeniedByParentalControl is for
	/// stores that do.
	/// </summary>
	public class IAPPurchase : NetworkOperation
	{
		public Action<Cmd_validateIAP> OnValidationQueued;
		public Action OnCanceled;
		public Action OnDeniedByParentalControl;
		public Action<int> OnTransactionFailed;

		private readonly IAPRef _iap;

		public IAPPurchase(IAPRef iap)
		{
			_iap = iap;
		}

		protected override void Execute()
		{
			Env.cgs.CommandSent += OnCommandSent;
			Env.iaps.BuyIAP(_iap, End, delegate
			{
				OnCanceled.InvokeEvent();
				End();
			}, delegate(int errorCode, string errorMessage)
			{
				LoggerSingleton<GlobalLogger>.Error("IAP {0} failed: {1}", _iap.id, errorMessage);
				OnTransactionFailed.InvokeEvent(errorCode);
				End();
			});
		}

		/// <summary>
		/// The receipt's validation is sent before the purchase reports complete.
		/// </summary>
		private void OnCommandSent(Cmd cmd)
		{
			Cmd_validateIAP validation = cmd as Cmd_validateIAP;
			if (validation != null && validation.parameters.productId == _iap.Get_product_id())
			{
				Env.cgs.CommandSent -= OnCommandSent;
				OnValidationQueued.InvokeEvent(validation);
			}
		}

		private void End()
		{
			Env.cgs.CommandSent -= OnCommandSent;
			Succeed();
		}
	}
}

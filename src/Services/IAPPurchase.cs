using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Buys one in-app product through IAPs and ends with the store's answer. A receipt is handed
	/// by IAPs itself to the server for validation (Cmd_validateIAP) and granted there; a cancel or a
	/// store failure is reported to the callbacks. The Android store has no parental refusal of its
	/// own, so OnDeniedByParentalControl is for stores that do.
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
			Env.iaps.BuyIAP(_iap, Succeed, delegate
			{
				OnCanceled.InvokeEvent();
				Succeed();
			}, delegate(int errorCode, string errorMessage)
			{
				LoggerSingleton<GlobalLogger>.Error("IAP {0} failed: {1}", _iap.id, errorMessage);
				OnTransactionFailed.InvokeEvent(errorCode);
				Succeed();
			});
		}
	}
}

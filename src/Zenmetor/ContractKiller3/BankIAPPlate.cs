using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// One in-app purchase of the bank: what it gives and its store price.
	/// </summary>
	public class BankIAPPlate : MonoBehaviour
	{
		public const string RESOURCE_PATH = "GUI/Common/Prefabs/BankIAPPlate";

		public LabelLocalization Name;
		public LabelLocalization Price;

		private IAPRef _iap;

		public void Init(IAPRef iap)
		{
			_iap = iap;
			Name.nonLocalizedText = Env.play.GetLocalizedName(Env.play.reference.Get<StoreItemRef>(iap.Get_store_item_id()));
			decimal price;
			string currency;
			global::Services.IAPs.GetPriceAndCurrency(iap, iap.Get_product_id(), out price, out currency);
			Price.nonLocalizedText = price.ToString("0.00") + " " + currency;
		}

		/// <summary>
		/// Called from the Buy button.
		/// </summary>
		public void OnBuyTapped()
		{
			Env.play.PurchaseIAP(_iap, false);
		}
	}
}

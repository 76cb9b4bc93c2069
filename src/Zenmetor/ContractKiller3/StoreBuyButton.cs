using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Price button: the price in one currency, on sale also the crossed-out regular price, and
	/// an optional amount the price buys; a tap on its ButtonBuy runs the given action.
	/// </summary>
	public class StoreBuyButton : MonoBehaviour, ButtonBuy.IReceiver
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/Store/StoreBuyButton";

		public ButtonBuy Price;
		public GameObject RegularPriceGroup;
		public LabelLocalization RegularPrice;
		public LabelLocalization Amount;

		private Action _onClick;

		/// <summary>
		/// A new button under parent with a price; amount 0 shows no amount.
		/// </summary>
		public static StoreBuyButton CreateButton(Transform parent, CountableItem.Type currency, int price, int amount, Action onClick)
		{
			var button = Utils.LoadAndInstantiate(RESOURCE_PATH).GetComponent<StoreBuyButton>();
			Utils.PlaceUnder(button.gameObject, parent);
			button.InitRegular(currency, price, amount, onClick);
			return button;
		}

		/// <summary>
		/// A new button under parent for the store item: its first priced currency (tc, hc, sc),
		/// with the regular price beside it when on sale; the tap hands over currency and price.
		/// </summary>
		public static StoreBuyButton CreateButton(StoreItemRef item, Transform parent, Action<CountableItem.Type, int> onBuy)
		{
			var rules = Env.play.rules;
			foreach (var currency in new[] { CountableItem.Type.tc, CountableItem.Type.hc, CountableItem.Type.sc })
			{
				int price = rules.GetPrice(item, currency);
				if (price > 0)
				{
					var button = CreateButton(parent, currency, price, 0, () => onBuy(currency, price));
					if (Env.play.IsOnSale(item))
					{
						button.InitSale(currency, rules.GetRegularPrice(item, currency), price, 0, () => onBuy(currency, price));
					}
					return button;
				}
			}
			return null;
		}

		public void InitRegular(CountableItem.Type currency, int price, int amount, Action onClick)
		{
			Init(currency, price, amount, onClick);
			RegularPriceGroup.SetActive(false);
		}

		public void InitSale(CountableItem.Type currency, int regularPrice, int price, int amount, Action onClick)
		{
			Init(currency, price, amount, onClick);
			RegularPriceGroup.SetActive(true);
			RegularPrice.nonLocalizedText = regularPrice.ToString("n0");
		}

		public void SetEnabled(bool enabled)
		{
			Price.GetComponent<UIButton>().isEnabled = enabled;
		}

		public void OnBuyButtonPressed(CountableItem.Type currency, int price)
		{
			LangUtils.InvokeEvent(_onClick);
		}

		private void Init(CountableItem.Type currency, int price, int amount, Action onClick)
		{
			_onClick = onClick;
			Price.Init(currency, price, this);
			Amount.gameObject.SetActive(amount > 0);
			Amount.nonLocalizedText = amount.ToString("n0");
		}
	}
}

using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Store plate with one buy button: it shows the item's price in its first priced currency
	/// (tc, then hc, then sc) and buys through TryToBuy, reporting whether currency was converted.
	/// </summary>
	public class PurchasableItemPlate : BaseItemPlate, ButtonBuy.IReceiver
	{
		public ButtonBuy ButtonBuy;

		private Action<bool> _onBuy;

		public CountableItem.Type Currency { get; private set; }
		public int Price { get; private set; }

		public void Init(StoreItemRef item, int level, Action<bool> onBuy)
		{
			_onBuy = onBuy;
			Init(item, level);
		}

		protected virtual bool CanBePurchased
		{
			get { return Env.play.rules.CanBeAdded(Item.Get_item_id()); }
		}

		public override void RefreshSale()
		{
			base.RefreshSale();
			Currency = CountableItem.Type.sc;
			Price = 0;
			foreach (var currency in new[] { CountableItem.Type.tc, CountableItem.Type.hc, CountableItem.Type.sc })
			{
				int price = Env.play.rules.GetPrice(Item, currency);
				if (price > 0)
				{
					Currency = currency;
					Price = price;
					break;
				}
			}
			ButtonBuy.Init(Currency, Price, this);
		}

		public void OnBuyButtonPressed(CountableItem.Type currency, int price)
		{
			if (CanBePurchased)
			{
				Env.play.TryToBuy(Item, currency, price, true, Buy);
			}
		}

		protected virtual void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion)
		{
			LangUtils.InvokeEvent(_onBuy, withConversion);
			Refresh();
		}
	}
}

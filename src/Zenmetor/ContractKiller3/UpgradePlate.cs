using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// One upgrade of a weapon or the base: bought, locked, running (with its timer; hard
	/// currency finishes it at once) or for sale with a button per priced currency.
	/// </summary>
	public class UpgradePlate : MonoBehaviour
	{
		public const string RESOURCE_PATH = "GUI/Menu/Prefabs/UpgradePlate";

		public LabelLocalization Name;
		public LabelLocalization Power;
		public GameObject Bought;
		public GameObject Locked;
		public WatchdogTimerPlate Timer;
		public Transform BuyButtonsOffset;

		public void Init(UpgradeRef upgrade, StoreItemRef storeItem, Action<StoreItemRef, CountableItem.Type, int> onBuy)
		{
			var rules = Env.play.rules;
			Name.nonLocalizedText = Strings.GetString(upgrade.lid);
			Power.nonLocalizedText = "+" + upgrade.power;
			bool bought = rules.IsUpgradePurchaised(upgrade.id);
			bool locked = !bought && rules.IsUpgradeLocked(upgrade.id);
			var running = storeItem != null ? Env.watchdog.GetItem(storeItem.id) : null;
			Bought.SetActive(bought);
			Locked.SetActive(locked);
			Timer.gameObject.SetActive(running != null);
			if (running != null)
			{
				Timer.Init(running);
			}
			if (bought || locked || storeItem == null)
			{
				return;
			}
			foreach (var currency in new[] { CountableItem.Type.tc, CountableItem.Type.hc, CountableItem.Type.sc })
			{
				int price = rules.GetPrice(storeItem, currency);
				if (price > 0 && (running == null || currency == CountableItem.Type.hc))
				{
					StoreBuyButton.CreateButton(BuyButtonsOffset, currency, price, 0, () => onBuy(storeItem, currency, price));
				}
			}
		}
	}
}

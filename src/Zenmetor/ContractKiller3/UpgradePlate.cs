using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// One upgrade of a weapon or the base: bought, locked, running (with its timer; hard
	/// currency for the time left finishes it at once) or for sale with a button per priced
	/// currency.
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

		private Action _refreshSpeedUp;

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
				if (price > 0 && running == null)
				{
					StoreBuyButton.CreateButton(BuyButtonsOffset, currency, price, 0, () => onBuy(storeItem, currency, price));
				}
			}
			if (running != null && rules.GetPrice(storeItem, CountableItem.Type.hc) > 0)
			{
				// The speed-up costs the time left converted to hard currency, so its price falls
				// as the timer runs.
				var speedUp = StoreBuyButton.CreateButton(BuyButtonsOffset, CountableItem.Type.hc, 0, 0, null);
				_refreshSpeedUp = () =>
				{
					int price = rules.GetConvertedHCPrice(CountableItem.Type.time, (int)(running.ExpirationTime - Env.serverTime.UtcNow).TotalSeconds);
					speedUp.InitRegular(CountableItem.Type.hc, price, 0, () => onBuy(storeItem, CountableItem.Type.hc, price));
				};
				_refreshSpeedUp();
			}
		}

		private void Update()
		{
			LangUtils.InvokeEvent(_refreshSpeedUp);
		}
	}
}

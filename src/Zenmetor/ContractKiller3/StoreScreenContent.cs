using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Detail panel of the store screen for the store items it is for: Show fills it for one item,
	/// and it offers one buy button per currency the item is priced in. A panel with a download
	/// manager downloads the item's pack while it is not up to date and shows the item anew once
	/// the download ends.
	/// </summary>
	public abstract class StoreScreenContent : UIElement
	{
		public DLCDownloadManager DownloadManager;

		protected StoreItemRef _storeItem;
		protected DLC.AssetBundlePack.Status _bundleStatus;
		protected List<StoreBuyButton> _buyButtons = new List<StoreBuyButton>();
		protected int _level;

		private Action _onRefresh;

		public abstract bool IsForStoreItem(StoreItemRef storeItem);

		/// <summary>
		/// Shows the panel for the item at the player's level; onRefresh runs after the panel
		/// changes what the player owns.
		/// </summary>
		public void Show(StoreItemRef storeItem, int level, Action onRefresh)
		{
			if (gameObject.activeSelf)
			{
				Deactivate();
			}
			_storeItem = storeItem;
			_level = level;
			_onRefresh = onRefresh;
			_bundleStatus = GetBundleStatus();
			Activate();
			if (DownloadManager != null)
			{
				IPackRef item = Env.play.reference.Get<EntityRef>(storeItem.Get_item_id()) as IPackRef;
				DownloadManager.Init(() => Show(storeItem, level, onRefresh), item != null ? item.pack_id : null);
			}
		}

		public virtual void Refresh()
		{
			_bundleStatus = GetBundleStatus();
		}

		protected override void OnDeactivate()
		{
			HideBuyButtons();
		}

		protected virtual Transform GetBuyButtonPosition()
		{
			return transform;
		}

		protected abstract void OnBuy(CountableItem.Type currency, int price);

		/// <summary>
		/// One button per currency with a price, tc first, then hc, then sc.
		/// </summary>
		protected void GenerateBuyButtons()
		{
			HideBuyButtons();
			foreach (var currency in new[] { CountableItem.Type.tc, CountableItem.Type.hc, CountableItem.Type.sc })
			{
				int price = Env.play.rules.GetPrice(_storeItem, currency);
				if (price <= 0)
				{
					continue;
				}
				var button = StoreBuyButton.CreateButton(GetBuyButtonPosition(), currency, price, 0, () => OnBuy(currency, price));
				if (Env.play.IsOnSale(_storeItem))
				{
					button.InitSale(currency, Env.play.rules.GetRegularPrice(_storeItem, currency), price, 0, () => OnBuy(currency, price));
				}
				_buyButtons.Add(button);
			}
		}

		protected virtual void HideBuyButtons()
		{
			_buyButtons.ForEach(b => Destroy(b.gameObject));
			_buyButtons.Clear();
		}

		protected void OnRefreshInvoked()
		{
			LangUtils.InvokeEvent(_onRefresh);
		}

		private DLC.AssetBundlePack.Status GetBundleStatus()
		{
			return DLCDownloadManager.GetItemPackStatus(Env.play.reference.Get<EntityRef>(_storeItem.Get_item_id()));
		}
	}
}

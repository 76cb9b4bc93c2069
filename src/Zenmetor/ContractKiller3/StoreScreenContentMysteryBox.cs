/*
 * Fills a mystery box panel with a plate for each item the box may drop and with buy buttons from
 * the base panel. A buy goes through Env.play.TryToBuy into Buy, which opens the box, then shows
 * each drop under Drop and invokes that drop's action. It also plays the buy sound, sends
 * MessageItemBought and runs the refresh callback given to Show.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Detail panel of a mystery box: the items it may drop and its buy buttons. Buying opens the
	/// box at once, shows what dropped and grants it.
	/// </summary>
	public class StoreScreenContentMysteryBox : StoreScreenContent
	{
		public UIGrid ItemsGrid;
		public Transform Drop;

		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			return storeItem is MysteryBoxRef;
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// Show sets _storeItem before Activate, so this reads the box being shown.
			foreach (var item in (_storeItem as MysteryBoxRef).items)
			{
				AddPlate(ItemsGrid.transform, item.storeItemId, false);
			}
			ItemsGrid.Reposition();
			GenerateBuyButtons();
		}

		protected override void OnDeactivate()
		{
			// The base method destroys the buy buttons made by GenerateBuyButtons.
			base.OnDeactivate();
			ItemsGrid.transform.DestroyChilds();
			Drop.DestroyChilds();
		}

		protected override void OnBuy(CountableItem.Type currency, int price)
		{
			Env.play.TryToBuy(_storeItem, currency, price, true, Buy);
		}

		private void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion)
		{
			Env.play.BuyAndOpenMysteryBox(storeItem, currency, price, withConversion, drops =>
			{
				// Clears the previous purchase's plates, so only the latest drops are shown.
				Drop.DestroyChilds();
				foreach (var drop in drops)
				{
					AddPlate(Drop, drop.Key, true);
					// Each drop pairs a store item id, used for the plate, with an action that is
					// invoked right after its plate is added.
					drop.Value();
				}
				UIButtonSound.PlaySound(UIButtonSound.ButtonSound.Buy);
				GameMessenger.Get<MessageItemBought>().Send(storeItem.id, CountableItem.id(currency));
				// Runs the onRefresh given to Show; the store screen passes RefreshTabs, which
				// updates the owned marks.
				OnRefreshInvoked();
			});
		}

		private void AddPlate(Transform parent, string storeItemId, bool dropped)
		{
			var plate = MysteryBoxContentItemPlate.Create();
			Utils.PlaceUnderAndApplyLayer(plate.gameObject, parent);
			plate.Init(Env.play.reference.Get<StoreItemRef>(storeItemId), dropped);
		}
	}
}

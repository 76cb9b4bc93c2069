/*
 * Shows the upgrades of either the player's base or one weapon, depending on which Init ran; Init
 * must come before activation because OnActivate reads the item it stores. OnActivate builds one
 * UpgradePlate for each upgrade of that item. A buy on a plate goes through OnBuy and TryToBuy
 * into Buy, which calls the base or weapon purchase. Rebuild then runs as the purchase callback,
 * so the screen is rebuilt once the purchase is done.
 */
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The upgrades of the player's base (opened from the Base tab) or of one weapon (opened from
	/// the store): the item's power and its upgrades in tier and level order.
	/// </summary>
	public class UpgradesScreen : BaseScreen, IPurchaisingScreen
	{
		public LabelLocalization ItemName;
		public LabelLocalization Power;
		public UIGrid UpgradesGrid;

		private IUpgradableParameterInfoProvider _item;
		/// <summary>
		/// Besides the title and bottom board category, this flag decides which purchase call Buy
		/// makes.
		/// </summary>
		private bool _isBase;

		public override string TopPanelTitle { get { return _isBase ? "LID_BASE_UPGRADES_SCREEN_TITLE" : "LID_WEAPON_UPGRADES_SCREEN_TITLE"; } }
		public override BottomBoard.Category BottomBoardCategory { get { return _isBase ? BottomBoard.Category.Base : BottomBoard.Category.None; } }

		public void Init(BaseDescriptor baseDescriptor)
		{
			_item = baseDescriptor;
			_isBase = true;
		}

		public void Init(PlayerWeaponDescriptor weapon)
		{
			_item = weapon;
			_isBase = false;
		}

		protected override void OnActivate()
		{
			var reference = Env.play.reference;
			var entity = reference.Find<EntityRef>(_item.Id);
			ItemName.nonLocalizedText = entity != null ? Strings.GetString(entity.lid) : string.Empty;
			Power.nonLocalizedText = Env.play.GetPower(_item).ToString();
			var storeItems = reference.GetAll<StoreItemRef>();
			// Only upgrades of this item are listed, sorted by tier and then level, so tier 1
			// level 2 comes before tier 2 level 1.
			var upgrades = reference.GetAll<UpgradeRef>().Where(u => u.upgradable_item_id == _item.Id).OrderBy(u => u.tier).ThenBy(u => u.level);
			foreach (var upgrade in upgrades)
			{
				var plate = Utils.LoadAndInstantiate(UpgradePlate.RESOURCE_PATH).GetComponent<UpgradePlate>();
				Utils.PlaceUnderAndApplyLayer(plate.gameObject, UpgradesGrid.transform);
				var id = upgrade.id;
				// The store item is the one whose item id is this upgrade's id. When none matches,
				// Find gives null and the plate shows no buy buttons.
				plate.Init(upgrade, storeItems.Find(s => s.Get_item_id() == id), OnBuy);
			}
			UpgradesGrid.Reposition();
		}

		protected override void OnDeactivate()
		{
			UpgradesGrid.transform.DestroyChilds();
		}

		private void OnBuy(StoreItemRef storeItem, CountableItem.Type currency, int price)
		{
			// Buy is passed as the callback, and withConversion comes from TryToBuy.
			Env.play.TryToBuy(storeItem, currency, price, true, Buy);
		}

		private void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion)
		{
			if (_isBase)
			{
				Env.play.BuyBaseUpgrade(storeItem, currency, price, withConversion, Rebuild);
			}
			else
			{
				Env.play.BuyWeaponUpgrade(storeItem, currency, price, withConversion, Rebuild);
			}
		}

		private void Rebuild()
		{
			// Tearing down and building again makes the plates show the new bought, locked and
			// timer state.
			OnDeactivate();
			OnActivate();
		}
	}
}

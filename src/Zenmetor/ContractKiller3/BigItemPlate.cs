/*
 * Shows one store item at large size and hands its item-specific behaviour to an IController
 * chosen from the item's category and reference type. Init picks the controller, loads the large
 * icon under the controller's offset, and then runs the base Init. That base Init triggers
 * Refresh, where the controller updates its own widgets and the equip state is worked out,
 * followed by RefreshSale, which sets up the buy buttons. A purchase goes through
 * Env.play.TryToBuy, which calls back into Buy; Buy then lets the controller apply the purchase,
 * refreshes the plate and announces MessageItemBought.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BigItemPlate : BaseItemPlate, ButtonBuy.IReceiver, Message.ISubscriber, MessageOverrideChanged.ISubscriber
	{
		public LabelLocalization Name;

		/// <summary>
		/// A per-item-kind strategy. It fills the kind-specific widgets, says whether the item can
		/// be bought, applies a purchase and gives the parent transform for the icon.
		/// </summary>
		public interface IController
		{
			void Init(StoreItemRef item);

			void Refresh();

			bool CanBeBought();

			void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion);

			Transform IconOffset { get; }
		}

		public Transform IconOffset;
		public Transform ArmorOffset;

		public LabelLocalization CountableAmounts;

		public GameObject ArmorGroup;
		public GameObject OwnedPlate;

		public LabelLocalization ArmorDamage;
		public LabelLocalization ArmorHits;

		public GameObject EquipButton;
		public GameObject EquippedPlate;

		public ButtonBuy      BuyButton;
		public StoreBuyButton BuyButtonSale;

		public UIAnimationAutoPlay BuyAnimations;

		private IController _controller;

		private UIPositionsSwitcher _positionSwitcher;

		private GameObject _icon;

		private StoreItemRef _item;

		public static BigItemPlate Create()
		{
			return Create<BigItemPlate>("GUI/Menu/Prefabs/Store/BigItemPlate");
		}

		public void Init(StoreItemRef item)
		{
			// The order matters here: the controller must exist before IconOffset is read, and
			// base.Init comes last because it calls Refresh, which uses _controller.
			_item = item;

			InitController();

			Name.nonLocalizedText = Strings.GetString(item.Get_lid());

			// On re-initialization, the icon from the previous item is destroyed first so that
			// icons don't pile up under the offset.
			if (_icon != null)
			{
				Object.DestroyImmediate(_icon);
			}
			_icon = Utils.LoadAndInstantiate(item.Get_icon_large_path());
			Utils.PlaceUnder(_icon, _controller.IconOffset);

			base.Init(item, -1);
		}

		public void OnBuyButtonPressed(CountableItem.Type currency, int price)
		{
			// Buy is handed over as the callback, so the controller only runs after TryToBuy
			// invokes it.
			Env.play.TryToBuy(_item, currency, price, true, Buy);
		}

		public override void Refresh()
		{
			_controller.Refresh();

			bool notBuyable = !_controller.CanBeBought();
			// Equipped state is looked up only for items that can't be bought. A buyable item
			// therefore never shows the equip button or the equipped plate.
			bool equipped    = notBuyable && Env.play.rules.gameState.Inventory.IsItemEquipped(_item.Get_item_id());

			EquipButton   .SetActive(notBuyable && !equipped);
			EquippedPlate .SetActive(equipped);

			// The base Refresh ends in the overridden RefreshSale, so the buy buttons are rebuilt
			// on every Refresh.
			base.Refresh();
		}

		public override void RefreshSale()
		{
			base.RefreshSale();

			RefreshBuyButtons();
		}

		private void Awake()
		{
			// RefreshBuyButtons uses the cached switcher, so Awake must run before the first Init.
			_positionSwitcher = GetComponent<UIPositionsSwitcher>();
		}

		private void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion)
		{
			_controller.Buy(storeItem, currency, price, withConversion);

			// Refresh runs after the controller's purchase so that owned, equip and price states
			// show the new inventory.
			Refresh();

			UIButtonSound.PlaySound(UIButtonSound.ButtonSound.Buy);

			GameMessenger.Get<MessageItemBought>().Send(storeItem.id, CountableItem.id(currency));

			if (BuyAnimations != null)
			{
				BuyAnimations.Play();
			}
		}

		public void OnEquip()
		{
			Env.play.EquipItem(_item.Get_item_id());

			Refresh();
		}

		private void InitController()
		{
			// The checks run in order, and the first match wins. An armor-category item never
			// reaches the shield or unit-set lookups, and anything unmatched is treated as
			// countable.
			if (_item.Get_category_id() == Config.ARMOR_CATEGORY_ID)
			{
				_controller = new BigItemPlateControllerArmor(this);
			}
			else if (Env.play.reference.Find<ShieldRef>(_item.Get_item_id()) != null)
			{
				_controller = new BigItemPlateControllerEquippable(this, Env.play.BuyAndEquipShield);
			}
			else if (Env.play.reference.Find<BaseUnitSetRef>(_item.Get_item_id()) != null)
			{
				// Unit sets have no single buy-and-equip call, so this lambda buys the set and
				// then equips it.
				_controller = new BigItemPlateControllerEquippable(this, (i, c, p, w) => { Env.play.BuyBaseUnitSet(i, c, p, w); Env.play.EquipItem(i.Get_item_id()); });
			}
			else
			{
				_controller = new BigItemPlateControllerCountable(this);
			}
			_controller.Init(_item);
		}

		private void RefreshBuyButtons()
		{
			bool canBeBought = _controller.CanBeBought();

			if (canBeBought)
			{
				// Currency is chosen by preference. A nonzero tc price wins; if that is zero, a
				// positive hc price is used; otherwise the sc price is used. For example, tc 0 and
				// hc 50 gives hc 50, while tc 0 and hc 0 falls back to sc.
				CountableItem.Type currency = CountableItem.Type.tc;
				int price = Env.play.rules.GetPrice(_item, CountableItem.Type.tc);

				if (price == 0)
				{

					int priceHC = Env.play.rules.GetPrice(_item, CountableItem.Type.hc);
					if (priceHC > 0)
					{
						currency = CountableItem.Type.hc;
						price = priceHC;
					}
					else
					{
						currency = CountableItem.Type.sc;
						price = Env.play.rules.GetPrice(_item, CountableItem.Type.sc);
					}
				}

				if (_isOnSale)
				{
					int priceRegular = Env.play.rules.GetRegularPrice(_item, currency);

					// The lambda captures the chosen currency and the sale price, so a press buys
					// at the price shown when the buttons were last refreshed.
					BuyButtonSale.InitSale(currency, priceRegular, price, 0, () => OnBuyButtonPressed(currency, price));
				}
				else
				{
					BuyButton.Init(currency, price, this);
				}
			}

			BuyButton    .gameObject.SetActive(canBeBought && !_isOnSale);
			BuyButtonSale.gameObject.SetActive(canBeBought &&  _isOnSale);

			// Position 1 is the sale layout and position 0 the regular one.
			_positionSwitcher.SetPositionNumber(_isOnSale ? 1 : 0);
		}
	}
}

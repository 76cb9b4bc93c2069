/*
 * Builds the one-time offer dialog for a single store item, either a weapon or a countable item,
 * and wires its purchase plate to the matching buy handler. Create loads the prefab, sets the
 * trial layout, fills the dialog through SetOffer and then calls Init. SetOffer resolves the
 * offer's store item and the entity behind it, then picks BuyWeapon or BuyCountable as the plate
 * callback. Each buy handler logs an analytics event, performs the purchase through Env.play with
 * the plate's currency and price, and closes the dialog.
 */
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class OneTimeOfferDialogItem : OneTimeOfferDialogBase
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/OneTimeOfferDialogItem";

        public PurchasableItemPlate Plate;
        public StoreItemIcon        Icon;
        public LabelLocalization    Name;
        public GameObject           Weapon;
        public LabelLocalization    Power;
        public GameObject           Consumable;
        public LabelLocalization    Amount;
        public LabelLocalization    Message;
        public GameObject           Trial;
        public ItemStarsPlate       StarsPlate;
        public UIPositionsSwitcher  PositionsSwitcher;

        /// <summary>
        /// The trial flag picks layout position 1 (trial) or 0 (normal) and shows the Trial object.
        /// SetOffer runs before Init, so the content is filled in before the base dialog is
        /// initialised.
        /// </summary>
        public static OneTimeOfferDialogItem Create(OneTimeOfferRef offer, bool trial)
        {
            var menu = ModalDialog.CreateFrom(RESOURCE_PATH) as OneTimeOfferDialogItem;
            menu.PositionsSwitcher.SetPositionNumber(trial ? 1 : 0);
            menu.Trial.SetActive(trial);
            menu.SetOffer(offer);
            menu.Init();
            return menu;
        }

        /// <summary>
        /// After buying, the weapon and its store category are looked up again by the store item's
        /// item_id; both are asserted to exist. If the weapon's DLC asset pack is UpToDate it is
        /// equipped at once. Otherwise the store screen opens on that category with the weapon
        /// selected, and the delegate runs on the new screen. The dialog is destroyed on either
        /// path.
        /// </summary>
        private void BuyWeapon(bool withConversion)
        {
            Env.kontagent.ECO__ITEM_RECOMMENDED_CLICKED(Plate.Item);

            Env.play.BuyWeapon(Plate.Item, Plate.Currency, Plate.Price, withConversion);
            var weapon = Env.play.reference.Get<PlayerWeaponRef>(Plate.Item.item_id);
            Assertion.Check(weapon != null);
            var category = Env.play.GetStoreCategoryForWeaponType(weapon.type);
            Assertion.Check(category != null, "Can't find store category with weapons of type {0}!", weapon.type.ToString());

            if (DLCDownloadManager.GetItemPackStatus(weapon) == DLC.AssetBundlePack.Status.UpToDate)
                Env.play.EquipItem(weapon.id);
            else
                ScreensManager.Instance.SwitchTo<StoreScreen>(delegate(BaseScreen s)
                {
                    (s as StoreScreen).Init(category.id, false);
                    (s as StoreScreen).Select(weapon.id);
                });

            Destroy();
        }

        /// <summary>
        /// Countable purchases need no follow-up screen, so the dialog closes straight after the
        /// purchase call.
        /// </summary>
        private void BuyCountable(bool withConversion)
        {
            Env.kontagent.ECO__ITEM_RECOMMENDED_CLICKED(Plate.Item);

            Env.play.BuyCountable(Plate.Item, Plate.Currency, Plate.Price, withConversion);
            Destroy();
        }

        /// <summary>
        /// Two lookups are needed: the offer names a store item, and the store item's item_id names
        /// the entity. The entity's runtime type decides the layout: a PlayerWeaponRef gets the
        /// weapon layout and BuyWeapon, an ICountableRef gets the consumable layout and
        /// BuyCountable, and any other type fails an assertion.
        /// </summary>
        protected override void SetOffer(OneTimeOfferRef offer)
        {
            base.SetOffer(offer);
            var item = Env.play.reference.Get<StoreItemRef>(offer.store_item_id);
            var entity = Env.play.reference.Get<EntityRef>(item.item_id);
            Icon.Init(item);
            Message.nonLocalizedText = Strings.GetString(offer.lid);

            var weapon = entity as PlayerWeaponRef;
            if (weapon != null)
            {
                Plate.Init(item, -1, BuyWeapon);
                InitWeapon(weapon);
            }
            else if (entity is ICountableRef)
            {
                Plate.Init(item, -1, BuyCountable);
                InitCountable(entity.id, item.lid);
            }
            else
            {
                Assertion.Fail("Not implemented yet!");
            }
        }

        /// <summary>
        /// Shows the weapon group with name, power and star count, and hides the consumable group.
        /// </summary>
        private void InitWeapon(PlayerWeaponRef weapon)
        {
            Name.nonLocalizedText = Strings.GetString(weapon.lid);
            Power.nonLocalizedText = weapon.power.ToString();
            Weapon.SetActive(true);
            Consumable.SetActive(false);
            StarsPlate.SetCount(weapon);
        }

        /// <summary>
        /// Amount is the quantity of this item the player already holds in inventory, not the
        /// quantity on offer. Nothing is done to StarsPlate on this path.
        /// </summary>
        private void InitCountable(string id, string lid)
        {
            Name.nonLocalizedText = Strings.GetString(lid);
            Amount.nonLocalizedText = Env.play.rules.gameState.Inventory.GetCountableItemCount(id).ToString();
            Consumable.SetActive(true);
            Weapon.SetActive(false);
        }
    }
}

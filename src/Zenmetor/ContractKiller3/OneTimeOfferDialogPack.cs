/*
 * Builds the one-time offer dialog for an item pack. The pack's contents are shown by an
 * ItemPackContentPlate placed under PackOffset, and tapping it logs the analytics click and closes
 * the dialog.
 */
using UnityEngine;

using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3
{
    public class OneTimeOfferDialogPack : OneTimeOfferDialogBase
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/OneTimeOfferDialogPack";
        public Transform PackOffset;

        public static OneTimeOfferDialogPack Create(OneTimeOfferRef offer)
        {
            var menu = ModalDialog.CreateFrom(RESOURCE_PATH) as OneTimeOfferDialogPack;
            menu.SetOffer(offer);
            menu.Init();
            return menu;
        }

        /// <summary>
        /// The offer's store item must be an ItemPackRef, and this is asserted. A new content plate
        /// is created at runtime and parented to PackOffset rather than taken from the prefab.
        /// </summary>
        protected override void SetOffer(OneTimeOfferRef offer)
        {
            base.SetOffer(offer);

            var item = Env.play.reference.Get<StoreItemRef>(offer.store_item_id);
            var pack = item as ItemPackRef;
            Assertion.Check(pack != null);

            var plate = ItemPackContentPlate.Create();
            Utils.PlaceUnder(plate.gameObject, PackOffset);
            plate.Init(pack, 900, () =>
                {
                    Env.kontagent.ECO__ITEM_RECOMMENDED_CLICKED(item);
                    Destroy();
                });
        }
    }
}

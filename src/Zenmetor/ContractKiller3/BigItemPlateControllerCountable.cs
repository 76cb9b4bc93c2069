/*
 * Handles stackable items for BigItemPlate. It shows the localized amounts text in place of the
 * armor group, reports the item as always buyable so the plate never shows equip controls for it,
 * keeps the owned plate hidden and buys through BuyCountable.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BigItemPlateControllerCountable : BigItemPlate.IController
	{
		private BigItemPlate _plate;

		public BigItemPlateControllerCountable(BigItemPlate plate)
		{
			_plate = plate;
		}

		public Transform IconOffset
		{
			get
			{
				return _plate.IconOffset;
			}
		}

		public void Init(StoreItemRef item)
		{
			_plate.CountableAmounts.nonLocalizedText = Localization.Strings.GetString(item.Get_lid_amounts());

			_plate.CountableAmounts.gameObject.SetActive(true);

			_plate.ArmorGroup.SetActive(false);
		}

		public bool CanBeBought()
		{
			// Because this always returns true, BigItemPlate.Refresh always sees the item as
			// buyable.
			return true;
		}

		public void Refresh()
		{
			_plate.OwnedPlate.SetActive(false);
		}

		public void Buy(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion)
		{
			Env.play.BuyCountable(item, currency, price, withConversion);
		}
	}
}

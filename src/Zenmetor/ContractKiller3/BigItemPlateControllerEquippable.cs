using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Controller of an item put on as it is bought (a shield, a base unit set): buyable while the
	/// rules let it be added, bought by the given purchase.
	/// </summary>
	public class BigItemPlateControllerEquippable : BigItemPlate.IController
	{
		private BigItemPlate _plate;

		private StoreItemRef _item;

		private Action<StoreItemRef, CountableItem.Type, int, bool> _buy;

		public BigItemPlateControllerEquippable(BigItemPlate plate, Action<StoreItemRef, CountableItem.Type, int, bool> buy)
		{
			_plate = plate;
			_buy = buy;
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
			_item = item;

			_plate.CountableAmounts.gameObject.SetActive(false);

			_plate.ArmorGroup.SetActive(false);
		}

		public bool CanBeBought()
		{
			return Env.play.rules.CanBeAdded(_item.Get_item_id());
		}

		public void Refresh()
		{
			_plate.OwnedPlate.SetActive(false);
		}

		public void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion)
		{
			_buy(storeItem, currency, price, withConversion);
		}
	}
}

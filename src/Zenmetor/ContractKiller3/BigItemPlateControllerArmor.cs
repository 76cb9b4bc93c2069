/*
 * Handles armor for BigItemPlate. It places the icon under the armor offset, shows the
 * damage-reduction and remaining-hits labels instead of countable amounts, ties buyability to
 * whether the armor can be added, shows the owned plate for armor already held, and equips armor
 * right after it is bought.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BigItemPlateControllerArmor : BigItemPlate.IController
	{
		private BigItemPlate _plate;

		private StoreItemRef _item;

		public BigItemPlateControllerArmor(BigItemPlate plate)
		{
			_plate = plate;
		}

		public Transform IconOffset
		{
			get
			{
				return _plate.ArmorOffset;
			}
		}

		public void Init(StoreItemRef item)
		{
			_item = item;

			ArmorRef armor = Env.play.reference.Get<ArmorRef>(_item.Get_item_id());

			// damage_reduction is scaled by 100 to show a percentage, so 0.25 becomes 25.
			_plate.ArmorDamage.nonLocalizedText = Localization.Strings.GetParticularStringFormat("Blue", "LID_ARMOR_DAMAGE", armor.damage_reduction * 100);
			_plate.ArmorHits  .nonLocalizedText = Localization.Strings.GetStringFormat("LID_ARMOR_HITS", Env.play.GetArmorRemainingHits(armor));

			_plate.ArmorGroup.SetActive(true);

			_plate.CountableAmounts.gameObject.SetActive(false);
		}

		public bool CanBeBought()
		{
			return Env.play.rules.CanArmorBeAdded(_item.Get_item_id());
		}

		public void Refresh()
		{
			bool owned = Env.play.rules.gameState.Inventory.HasArmor(_item.Get_item_id());

			_plate.OwnedPlate.SetActive(owned);
		}

		public void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion)
		{
			Env.play.BuyArmor(storeItem, currency, price, withConversion);

			// Equipping right after buying makes newly bought armor active at once.
			Env.play.EquipItem(_item.Get_item_id());
		}
	}
}

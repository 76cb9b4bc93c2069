/*
 * Fills one reward slot from a store-item id. It resolves the store item and the entity it points
 * to, sets the icon scaled by ItemScale, and then fills either the weapon group (info, power,
 * stars) or the item group (name and amount), toggling the two groups to match. Weapon labels and
 * ItemName are optional and are skipped when unassigned.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class VIPEventRewardPartPlate : MonoBehaviour
	{
		//general
		public StoreItemIcon Icon;

		//weapon only
		public GameObject WeaponGroup;
		public LabelLocalization WeaponPower;
		public LabelLocalization WeaponInfo;
		public ItemStarsPlate StarsPlate;

		//non-weapon items only
		public GameObject ItemGroup;
		public LabelLocalization ItemName;
		public LabelLocalization ItemAmount;

		public float ItemScale = 1.0f;

		public void Init(string id)
		{
			StoreItemRef currentStoreRef = Env.play.reference.Get<StoreItemRef>(id);

			Icon             .Init(currentStoreRef);
			// The scale is set rather than multiplied, so repeated Init calls don't compound it.
			Icon.transform.localScale = Vector3.one * ItemScale;

			EntityRef item = Env.play.reference.Get<EntityRef>(currentStoreRef.Get_item_id());

			PlayerWeaponRef weapon = item as PlayerWeaponRef;
			// The entity type decides the layout: a PlayerWeaponRef uses the weapon group, and
			// anything else uses the item group.
			bool isWeapon = weapon != null;

			if (isWeapon)
			{
				// weapon

				if (WeaponInfo != null)
				{
					string lidInfoFormat = "LID_WEAPON_INFO";
					string weaponName = Strings.GetString(weapon.lid);
					string weaponType = Strings.GetString(Env.play.GetWeaponTypeLid(weapon.type));

					WeaponInfo.nonLocalizedText = Strings.GetStringFormat(lidInfoFormat, weaponName, weaponType);
				}

				if (WeaponPower != null)
				{
					int power = Env.play.GetShownPower(weapon);
					string lidPowerFormat = "LID_WEAPON_POWER_DIGIT";

					WeaponPower.nonLocalizedText = Strings.GetStringFormat(lidPowerFormat, power);
				}

				if (StarsPlate != null)
				{
					StarsPlate.SetCount(weapon);
				}
			}
			else
			{
				if (ItemName != null)
				{
					string itemName = Strings.GetString(currentStoreRef.Get_lid());
					ItemName.nonLocalizedText = itemName;
				}

				ArmorRef armor = item as ArmorRef;
				if (armor != null)
				{
					// For armor, the amount slot shows damage reduction as a percentage (0.3
					// becomes 30) instead of a count.
					ItemAmount.nonLocalizedText = Strings.GetParticularStringFormat("Cyan", "LID_ARMOR_DAMAGE", armor.damage_reduction * 100);
				}
				else
				{
					// Counts are shown as "X " followed by the number with group separators, for
					// example "X 1,500".
					ItemAmount.nonLocalizedText = "X " + currentStoreRef.amount.ToString("n0");
				}
			}
			WeaponGroup.SetActive(isWeapon);
			ItemGroup.SetActive(!isWeapon);
		}
	}
}

/*
 * Shows one reward from a store item id. It looks up the store item and the entity that item
 * grants, then fills either the weapon group (name, type, shown power and stars) or the item group
 * (name plus armour reduction or amount). Only the matching group is activated.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventRewardPlate : MonoBehaviour
	{
		public StoreItemIcon Icon;
		public GameObject WeaponGroup;
		public LabelLocalization WeaponInfo;
		public LabelLocalization WeaponPower;
		public GameObject ItemGroup;
		public LabelLocalization ItemName;
		public LabelLocalization ItemAmount;
		public ItemStarsPlate StarsPlate;
		public float ItemScale = 1;
		
		public void Init(string id)
		{										
			var storeItem = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.StoreItemRef>(id);
			Icon.Init(storeItem);			
			Icon.transform.localScale = Vector3.one * ItemScale;
			
			var itemRef = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.EntityRef>(storeItem.Get_item_id());
			// Only a weapon reference takes the weapon branch; any other entity takes the item
			// branch.
			var weaponRef = itemRef as Zenmetor.ContractKiller3.Model.PlayerWeaponRef;
						
			bool isItemWeapon = weaponRef != null;
			if (isItemWeapon)
			{				
				var weaponName = Strings.GetString(weaponRef.lid);
				var weaponType = Strings.GetString(Env.play.GetWeaponTypeLid(weaponRef.type));
				WeaponInfo.nonLocalizedText = Strings.GetStringFormat("LID_WEAPON_INFO", weaponName, weaponType);

				int shownPower = Env.play.GetShownPower(weaponRef);
				WeaponPower.nonLocalizedText = Strings.GetStringFormat("LID_WEAPON_POWER_DIGIT", shownPower);
				
				// The stars plate is optional on the prefab.
				if (StarsPlate != null)
				{
					StarsPlate.SetCount(weaponRef);
				}
			}
			else
			{
				string rewardName = Strings.GetString(storeItem.Get_lid());
				ItemName.nonLocalizedText =  rewardName;
				
				var armorRef = itemRef as Zenmetor.ContractKiller3.Model.ArmorRef;
				if (armorRef != null)
				{
					// Damage reduction is shown as a percentage, so 0.25 becomes 25.
					ItemAmount.nonLocalizedText = Strings.GetParticularStringFormat("Cyan", "LID_ARMOR_DAMAGE", armorRef.damage_reduction*100f);
				}
				else
				{
					// Items that are neither weapons nor armour show their store amount.
					ItemAmount.nonLocalizedText = Strings.GetStringFormat("LID_ITEM_AMOUNT_DIGIT", storeItem.amount);
				}
			}
						
			WeaponGroup.SetActive(isItemWeapon);
			ItemGroup.SetActive(!isItemWeapon);
		}
	}
}

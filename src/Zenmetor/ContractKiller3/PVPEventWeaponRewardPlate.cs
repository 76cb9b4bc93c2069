/*
 * Extends the place-range reward row with a weapon's details. It runs the base Init for the place
 * range and scroll view, then fills the name, weapon-type and shown-power labels, the store icon
 * and the star rating from the weapon reference.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventWeaponRewardPlate : PVPEventPlaceRewardPlate
	{
		public LabelLocalization NameLabel;
		public LabelLocalization TypeLabel;
		public LabelLocalization PowerLabel;

    public StoreItemIcon Icon;

		public ItemStarsPlate StarsPlate;

		public void Init(PlayerWeaponRef weapon, StoreItemRef storeItem, long placeFrom, long placeTo, UIScrollView scrollView)
		{
			Init(placeFrom, placeTo, scrollView);

			NameLabel.nonLocalizedText = Strings.GetString(weapon.lid);
			TypeLabel.nonLocalizedText = Strings.GetString(Env.play.GetWeaponTypeLid(weapon.type));
			// The label shows GetShownPower rather than a raw field of the weapon.
			PowerLabel.nonLocalizedText = Env.play.GetShownPower(weapon).ToString();

			Icon.Init(storeItem);

			StarsPlate.SetCount(weapon);
		}
	}
}

/*
 * Shows a weapon as a VIP event reward. It runs the shared row setup, switches to the exclusive
 * layout and badge when needed, and fills the icon, weapon-type selector, name and stars. The
 * store item and exclusive flag are kept so that tapping for details opens the details dialog with
 * the same values.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[UnityEngine.RequireComponent(typeof(UIPositionsSwitcher))]
	public class VIPEventWeaponRewardPlate : VIPEventRewardPlate
	{
		public StoreItemIcon Icon;

		public GameObject ExclusiveBadge;

		public BaseWeaponPlate IconSelector;

		public LabelLocalization NameLabel;

		public ItemStarsPlate StarsPlate;

		public UIDragScrollView DragScrollView;

		private StoreItemRef _storeItem;

		private bool _exclusive;

		public void Init(PlayerWeaponRef weapon, StoreItemRef storeItem, bool exclusive, bool obtained, string badgeLid, int hc, UIScrollView scrollView)
		{
			Init(obtained, badgeLid, hc, scrollView);

			_storeItem = storeItem;
			_exclusive = exclusive;

			// Position 1 is the exclusive layout and position 0 the regular one.
			GetComponent<UIPositionsSwitcher>().SetPositionNumber(exclusive ? 1 : 0);

			// The base Init sets the drag component on the root. This separately assigned
			// component also needs the scroll view so that drags on it scroll the list.
			DragScrollView.scrollView = scrollView;

			Icon.Init(_storeItem);

			IconSelector.Init(weapon.type);

			ExclusiveBadge.SetActive(exclusive);

			NameLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString(weapon.lid);

			StarsPlate.SetCount(weapon);
		}

		public void OnDetailsTapped()
		{
			VIPEventWeaponDetailsDialog.Create(_storeItem, _exclusive);
		}
	}
}

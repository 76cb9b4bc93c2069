/*
 * Builds a modal dialog describing a store reward weapon. Create loads the prefab, fills the name,
 * type and power labels from the weapon's reference data, shows or hides the exclusive mark and
 * fills the parameter plates. The close button destroys the dialog.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Details of a VIP event reward weapon: name, type, power and parameters; exclusive rewards
	/// carry a mark.
	/// </summary>
	public class VIPEventWeaponDetailsDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/VIPEventWeaponDetailsDialog";

		public LabelLocalization Name;
		public LabelLocalization Type;
		public LabelLocalization Power;
		public UnityEngine.GameObject ExclusiveMark;
		public List<WeaponParameterPlate> Parameters = new List<WeaponParameterPlate>();

		public static VIPEventWeaponDetailsDialog Create(StoreItemRef storeItem, bool exclusive)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventWeaponDetailsDialog;
			var weapon = Env.play.reference.Get<PlayerWeaponRef>(storeItem.Get_item_id());
			dialog.Name.nonLocalizedText = Env.play.GetLocalizedName(storeItem);
			dialog.Type.nonLocalizedText = Strings.GetString(Env.play.GetWeaponTypeLid(weapon.type));
			dialog.Power.nonLocalizedText = Env.play.GetShownPower(weapon).ToString();
			dialog.ExclusiveMark.SetActive(exclusive);
			// The descriptor is built with an empty upgrade list, so the plates read the weapon
			// with no upgrades.
			var descriptor = new PlayerWeaponDescriptor(weapon.id, new List<WeaponUpgradeRef>());
			var parameters = WeaponParameterPlate.GetParameterIds(weapon.type);
			// The loop stops at the shorter of the plate list and the id array, so with four ids
			// and three plates only three parameters are shown.
			for (int i = 0; i < dialog.Parameters.Count && i < parameters.Length; ++i)
			{
				dialog.Parameters[i].Init(descriptor, parameters[i]);
			}
			dialog.Init();
			return dialog;
		}

		public void OnCloseTapped()
		{
			Destroy();
		}
	}
}

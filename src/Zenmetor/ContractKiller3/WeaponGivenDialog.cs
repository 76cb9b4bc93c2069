/*
 * Shows a given weapon's localized name and power in a modal dialog; accepting destroys the dialog
 * and then raises OnAccept.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Presents a weapon the player was given; Accept closes it and raises OnAccept.
	/// </summary>
	public class WeaponGivenDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/WeaponGivenDialog";

		public LabelLocalization Name;
		public LabelLocalization Power;

		public event Action OnAccept;

		public static WeaponGivenDialog Create(string weaponId)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as WeaponGivenDialog;
			var weapon = Env.play.reference.Get<EntityRef>(weaponId);
			dialog.Name.nonLocalizedText = Strings.GetString(weapon.lid);
			dialog.Power.nonLocalizedText = Env.play.GetShownPower(weapon).ToString();
			dialog.Init();
			return dialog;
		}

		public void OnAcceptTapped()
		{
			Destroy();
			// The null check covers an event with no handlers attached.
			if (OnAccept != null)
			{
				OnAccept();
			}
		}
	}
}

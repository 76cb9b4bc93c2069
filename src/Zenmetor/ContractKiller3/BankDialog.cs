using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The bank: one plate per in-app purchase the store validated; a plate's Buy starts the
	/// purchase.
	/// </summary>
	public class BankDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/BankDialog";

		public UIGrid Grid;

		public static BankDialog Create()
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as BankDialog;
			foreach (var iap in Env.play.reference.GetAll<IAPRef>())
			{
				if (Env.iaps.GetProductInfo(iap) != null)
				{
					var plate = Utils.LoadAndInstantiate(BankIAPPlate.RESOURCE_PATH).GetComponent<BankIAPPlate>();
					Utils.PlaceUnderAndApplyLayer(plate.gameObject, dialog.Grid.transform);
					plate.Init(iap);
				}
			}
			dialog.Grid.Reposition();
			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// Called from the close button.
		/// </summary>
		public void OnCloseTapped()
		{
			Destroy();
		}
	}
}

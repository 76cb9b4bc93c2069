namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Energy refills: its EnergyItemPlates set themselves up and offer to buy or use a refill.
	/// </summary>
	public class EnergyDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/EnergyDialog";

		public static EnergyDialog Create()
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as EnergyDialog;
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

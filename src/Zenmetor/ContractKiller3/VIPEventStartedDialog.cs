using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Announces a new VIP event; its Go button opens the VIP event screen.
	/// </summary>
	public class VIPEventStartedDialog : MessageDialog
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/VIPEventStartedDialog";

		public static VIPEventStartedDialog Create(VIPEventRef vipEvent)
		{
			var dialog = Open<VIPEventStartedDialog>(RESOURCE_PATH, Strings.GetString(vipEvent.lid), Strings.GetString("LID_VIP_EVENT_STARTED_MESSAGE"), null);
			dialog.Init();
			return dialog;
		}

		public void OnGoTapped()
		{
			Destroy();
			ScreensManager.Instance.SwitchTo<VIPEventScreen>(true);
		}
	}
}

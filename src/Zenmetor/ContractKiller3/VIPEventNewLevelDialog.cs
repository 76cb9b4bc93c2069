using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells that the VIP event's next reward level is open.
	/// </summary>
	public class VIPEventNewLevelDialog : MessageDialog
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/VIPEventNewLevelDialog";

		public static VIPEventNewLevelDialog Create(VIPEventRef vipEvent, int level)
		{
			var dialog = Open<VIPEventNewLevelDialog>(RESOURCE_PATH, Strings.GetString(vipEvent.lid), Strings.GetStringFormat("LID_VIP_EVENT_NEW_LEVEL", level), null);
			dialog.Init();
			return dialog;
		}
	}
}

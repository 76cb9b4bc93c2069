using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows one VIP event reward that was granted. Several come one after another: the button of
	/// each but the last reads NEXT.
	/// </summary>
	public class VIPEventRewardDialog : MessageDialog
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/VIPEventRewardDialog";

		public LabelLocalization ButtonLabel;

		public static VIPEventRewardDialog Create(VIPEventRewardRef reward, bool last)
		{
			var names = reward.store_item_ids.Select(id => Env.play.GetLocalizedName(Env.play.reference.Get<StoreItemRef>(id)));
			var dialog = Open<VIPEventRewardDialog>(RESOURCE_PATH, Strings.GetString("LID_VIP_EVENT_REWARD_TITLE"), string.Join(", ", names.ToArray()), null);
			dialog.ButtonLabel.nonLocalizedText = Strings.GetString(last ? "LID_OK" : "LID_NEXT");
			dialog.Init();
			return dialog;
		}
	}
}

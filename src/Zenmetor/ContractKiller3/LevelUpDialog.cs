/*
 * Opens the level-up dialog with the new level in its message and the soft and hard currency
 * rewards on their labels.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Announces the player's new level and what it rewards.
	/// </summary>
	public class LevelUpDialog : MessageDialog
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/LevelUpDialog";

		public LabelLocalization RewardSC;
		public LabelLocalization RewardHC;

		public static LevelUpDialog Create(int level, RewardRef reward, Action onClose)
		{
			var dialog = Open<LevelUpDialog>(RESOURCE_PATH, Strings.GetString("LID_LEVEL_UP_TITLE"), Strings.GetStringFormat("LID_LEVEL_UP_MESSAGE", level), onClose);
			// A null reward shows 0 for both currencies.
			dialog.RewardSC.nonLocalizedText = (reward != null ? reward.sc : 0).ToString("n0");
			dialog.RewardHC.nonLocalizedText = (reward != null ? reward.hc : 0).ToString("n0");
			// Init comes last, once the reward labels are filled, and shows the dialog.
			dialog.Init();
			return dialog;
		}
	}
}

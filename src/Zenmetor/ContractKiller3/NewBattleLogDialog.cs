using System.Collections.Generic;
using System.Linq;
using zenmetor.Telbeto;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells how many new attacks on the player's base were reported; its button opens the battle
	/// log on the social screen.
	/// </summary>
	public class NewBattleLogDialog : MessageDialog
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/NewBattleLogDialog";

		public static NewBattleLogDialog Create(IEnumerable<MailMessage> messages)
		{
			int attacks = messages.Count(m => !m.isRead && m.subject == "Defense");
			var dialog = Open<NewBattleLogDialog>(RESOURCE_PATH, Strings.GetString("LID_NEW_BATTLE_LOG_TITLE"), Strings.GetStringFormat("LID_NEW_BATTLE_LOG_MESSAGE", attacks), null);
			dialog.Init();
			return dialog;
		}

		public void OnShowTapped()
		{
			Destroy();
			ScreensManager.Instance.SwitchTo<SocialScreen>(true);
		}
	}
}

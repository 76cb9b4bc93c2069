using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Says the third currency is short. Unless the player is already looking for an opponent it
	/// offers to go to PvP, where that currency is won.
	/// </summary>
	public class NotEnoughTCDialog : MessageDialog
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/NotEnoughTCDialog";

		public UnityEngine.GameObject GoToPVPButton;

		public static NotEnoughTCDialog Create(bool findingOpponent)
		{
			var dialog = Open<NotEnoughTCDialog>(RESOURCE_PATH, Strings.GetString("LID_NOT_ENOUGH_TC_TITLE"), Strings.GetString(findingOpponent ? "LID_NOT_ENOUGH_TC_TO_FIND" : "LID_NOT_ENOUGH_TC_MESSAGE"), null);
			dialog.GoToPVPButton.SetActive(!findingOpponent && ScreensManager.Exists());
			dialog.Init();
			return dialog;
		}

		public void OnGoToPVPTapped()
		{
			Destroy();
			ScreensManager.Instance.SwitchTo<PVPLandingScreen>(true);
		}
	}
}

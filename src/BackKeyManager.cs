using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;

/// <summary>
/// Handles the device back key: it goes back a screen when the top board offers it, and on a
/// screen with no way back it asks whether to quit. While a dialog is open the key is left to
/// the dialog's own buttons.
/// </summary>
public class BackKeyManager
{
	public static BackKeyManager Instance { get; private set; }

	public static void Init()
	{
		Instance = new BackKeyManager();
	}

	public void CheckBackKey()
	{
		if (!Input.GetKeyDown(KeyCode.Escape) || ModalDialog.Top != null || !ScreensManager.Exists())
		{
			return;
		}
		var topBoard = ScreensManager.Instance.TopBoard;
		if (topBoard.BackButton.activeSelf)
		{
			topBoard.OnBackTapped();
		}
		else
		{
			StandardDialog.CreateYesNo(Strings.GetString("LID_QUIT_GAME_TITLE"), Strings.GetString("LID_QUIT_GAME_MESSAGE"), EnvComponent.Instance.QuitGame, null);
		}
	}
}

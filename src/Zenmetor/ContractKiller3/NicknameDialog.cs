using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Asks for the player's PvP nickname and sends it; it closes once the server accepts it.
	/// </summary>
	public class NicknameDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/NicknameDialog";

		public UIInput Input;
		public LabelLocalization Error;

		private Action _onDone;

		public static NicknameDialog Create(Action onDone)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NicknameDialog;
			dialog._onDone = onDone;
			dialog.Input.value = Env.play.rules.gameState.nickname;
			dialog.Error.nonLocalizedText = string.Empty;
			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// Called from the OK button and on submit of the input.
		/// </summary>
		public void OnOKTapped()
		{
			string nickname = Input.value.Trim();
			if (nickname.Length == 0)
			{
				Error.nonLocalizedText = Strings.GetString("LID_NICKNAME_EMPTY");
				return;
			}
			DialogWait.ShowModal();
			Env.play.ChangeNickname(nickname, response =>
			{
				DialogWait.HideModal();
				if (response.result == Cmd_changeNickname.Response.Result.Ok)
				{
					Destroy();
					LangUtils.InvokeEvent(_onDone);
				}
				else
				{
					Error.nonLocalizedText = Strings.GetString("LID_NICKNAME_REJECTED");
				}
			});
		}
	}
}

using System;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Network error box with one button whose text follows the dialog type (retry, restart,
	/// close or update); the button closes the box and runs the given action.
	/// </summary>
	public class NetworkErrorDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/NetworkErrorDialog";

		public LabelLocalization Caption;
		public LabelLocalization Message;
		public LabelLocalization Printout;
		public LabelLocalization ButtonLabel;

		private Action _onButton;

		public static NetworkErrorDialog Create(string caption, string message, ErrorDialogType type, Action onButton, string printout = null)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NetworkErrorDialog;
			dialog.Caption.nonLocalizedText = caption;
			dialog.Message.nonLocalizedText = message;
			dialog.Printout.nonLocalizedText = printout ?? string.Empty;
			dialog.ButtonLabel.nonLocalizedText = Strings.GetString(GetButtonLid(type));
			dialog._onButton = onButton;
			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// Called from the button.
		/// </summary>
		public void OnButtonTapped()
		{
			Destroy();
			LangUtils.InvokeEvent(_onButton);
		}

		private static string GetButtonLid(ErrorDialogType type)
		{
			switch (type)
			{
				case ErrorDialogType.Restart:
					return "LID_RESTART";
				case ErrorDialogType.Close:
					return "LID_CLOSE";
				case ErrorDialogType.Update:
					return "LID_UPDATE";
				default:
					return "LID_RETRY";
			}
		}
	}
}

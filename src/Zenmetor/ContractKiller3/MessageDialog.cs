using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Base of the dialogs that tell something and close with OK; OK closes the dialog and then
	/// runs the close action.
	/// </summary>
	public class MessageDialog : ModalDialogContent
	{
		public LabelLocalization Title;
		public LabelLocalization Message;

		protected Action _onClose;

		/// <summary>
		/// Builds the dialog of view path with its texts; the caller fills the rest and calls Init.
		/// </summary>
		protected static T Open<T>(string path, string title, string message, Action onClose) where T : MessageDialog
		{
			var dialog = ModalDialog.CreateFrom(path) as T;
			dialog.Title.nonLocalizedText = title;
			dialog.Message.nonLocalizedText = message;
			dialog._onClose = onClose;
			return dialog;
		}

		public void SetOnCloseAction(Action onClose)
		{
			_onClose = onClose;
		}

		/// <summary>
		/// Called from the OK button.
		/// </summary>
		public void OnOKTapped()
		{
			Destroy();
			LangUtils.InvokeEvent(_onClose);
		}
	}
}

using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Wait overlay with a close button; closing it runs the action given to ShowModal.
	/// </summary>
	public class DialogWaitClosable : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/DialogWaitClosable";

		private static DialogWaitClosable _instance;

		private Action _onClose;

		public static void ShowModal(Action onClose)
		{
			if (_instance == null)
			{
				_instance = ModalDialog.CreateFrom(RESOURCE_PATH) as DialogWaitClosable;
				_instance.Init();
			}
			_instance._onClose = onClose;
		}

		public static void HideModal()
		{
			if (_instance != null)
			{
				_instance.Destroy();
				_instance = null;
			}
		}

		/// <summary>
		/// Called from the close button.
		/// </summary>
		public void OnCloseTapped()
		{
			var onClose = _onClose;
			HideModal();
			LangUtils.InvokeEvent(onClose);
		}

		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}
	}
}

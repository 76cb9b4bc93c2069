namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Wait overlay that blocks input while an operation runs; one at a time.
	/// </summary>
	public class DialogWait : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/DialogWait";

		private static DialogWait _instance;

		public static void ShowModal()
		{
			if (_instance == null)
			{
				_instance = ModalDialog.CreateFrom(RESOURCE_PATH) as DialogWait;
				_instance.Init();
			}
		}

		public static void HideModal()
		{
			if (_instance != null)
			{
				_instance.Destroy();
				_instance = null;
			}
		}

		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}
	}
}

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A story message (title and text given as string ids or as texts) shown until OK.
	/// </summary>
	public class StoryDialog : MessageDialog
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/StoryDialog";

		public static StoryDialog Create(StoryDialogRef story)
		{
			return Create(story.lid_title, story.lid);
		}

		public static StoryDialog Create(string title, string text)
		{
			var dialog = Open<StoryDialog>(RESOURCE_PATH, Strings.GetString(title), Strings.GetString(text), null);
			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// True until the dialog is closed.
		/// </summary>
		public bool IsVisible()
		{
			return this != null && gameObject.activeInHierarchy;
		}
	}
}

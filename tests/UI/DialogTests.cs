using Tests.Start;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;

namespace Tests.UI
{
	[Collection("Engine")]
	public class DialogTests : Game
	{
		private static void Tap(Component dialog, string path)
		{
			dialog.transform.Find(path).gameObject.SendMessage("OnClick");
			Runner.Step();
		}

		[Fact]
		public void StandardDialogOkRunsItsActionAndCloses()
		{
			int oks = 0;
			var dialog = StandardDialog.CreateOK("TITLE", "TEXT", () => oks++);

			Assert.Same(dialog, ModalDialog.Top);
			Assert.True(dialog.OkGroup.activeSelf);
			Assert.False(dialog.YesNoGroup.activeSelf);
			Assert.Equal(Strings.GetString("LID_OK"), dialog.OkGroup.GetComponentInChildren<LabelLocalization>().nonLocalizedText);

			Tap(dialog, "OkGroup/ButtonOk");

			Assert.Equal(1, oks);
			Assert.True(dialog == null);
			Assert.Null(ModalDialog.Top);
		}
	}
}

/*
 * Checks StandardDialog through its factory methods, clicking child buttons and stepping the
 * runner once so each click's effects take hold before the asserts.
 */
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
			// The path is relative to the dialog, so the same button names can be found on stacked
			// dialogs.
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
			// Unity's overloaded == reports a destroyed object as null, while Assert.Null would
			// still see the live C# reference.
			Assert.True(dialog == null);
			Assert.Null(ModalDialog.Top);
		}

		[Fact]
		public void ATwoButtonDialogOverAnotherDialogLabelsItsOwnButtons()
		{
			var below = StandardDialog.CreateYesNo("QUIT", "TEXT", null, null);
			var dialog = StandardDialog.CreateTwoButton("SAVES", "TEXT", null, null, "CLOUD", "LOCAL");

			Assert.Equal("CLOUD", dialog.YesNoGroup.transform.Find("ButtonYes").GetComponentInChildren<UILabel>().text);
			Assert.Equal("LOCAL", dialog.YesNoGroup.transform.Find("ButtonNo").GetComponentInChildren<UILabel>().text);
			// The labels set on the top dialog must not show up on the dialog beneath it.
			Assert.NotEqual("CLOUD", below.YesNoGroup.transform.Find("ButtonYes").GetComponentInChildren<UILabel>().text);
		}
	}
}

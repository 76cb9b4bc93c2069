/*
 * Tests the settings screen, reached from the current menu screen. Selector taps must update the
 * game settings, reach the saved data and survive a quit and reboot from the same data path. The
 * info buttons must open their dialogs and send their links to OpenURL, where the captured log
 * shows them.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using Zenmetor.ContractKiller3;
using Tests.Model;
using Tests.Start;
using Tests.UI;

namespace Tests.Social
{
	[Collection("Engine")]
	public class SettingsTests : InMenu
	{
		private static SettingsScreen Open()
		{
			// Taps the current screen's SettingsButton and fails the test unless the settings
			// screen becomes current.
			Tap(ScreensManager.Instance.GetCurrentScreen(), "SettingsButton");
			return Assert.IsType<SettingsScreen>(ScreensManager.Instance.GetCurrentScreen());
		}

		/// <summary>
		/// The path is a slash-separated child path under root; a wrong path makes Transform.Find
		/// return null and the call throw.
		/// </summary>
		private static void Tap(Component root, string path)
		{
			root.transform.Find(path).gameObject.SendMessage("OnClick");
			Runner.Run(1f);
		}

		[Fact]
		public void SelectorsShowTheSettingsAndSaveEachChange()
		{
			var screen = Open();
			var settings = Env.play.rules.gameState.gameSettingsData;
			Assert.Equal(settings.SoundsEnabled, screen.transform.Find("Settings/Sound/Option1/On").gameObject.activeSelf);

			// Notifications are tapped off and then on, so the saved value must end up enabled.
			Tap(screen, "Settings/Sound/Option0");
			Tap(screen, "Settings/Sensitivity/Option2");
			Tap(screen, "Settings/Notifications/Option0");
			Tap(screen, "Settings/Notifications/Option1");

			// Reads what was saved, not the live settings, so each tap must already have been
			// written.
			var saved = ModelFixture.Saved().gameSettingsData;
			Assert.False(saved.SoundsEnabled);
			Assert.Equal(2, saved.SensivityLevel);
			Assert.True(saved.NotificationsEnabled);
			Assert.True(Env.notifications.anyNotificationsEnabled);

			Runner.Quit();
			// Boots again from the same data path, so the screen must rebuild its selectors from
			// the saved settings.
			Game.Boot(Runner.DataPath);
			Assert.True(Runner.RunUntil(Game.OnLandingScreen, 60f));
			screen = Open();
			Assert.True(screen.transform.Find("Settings/Sound/Option0/On").gameObject.activeSelf);
			Assert.True(screen.transform.Find("Settings/Sensitivity/Option2/On").gameObject.activeSelf);
			Assert.True(Env.notifications.anyNotificationsEnabled);
		}

		[Fact]
		public void InfoDialogsLinksAndCustomerCare()
		{
			// A count of three is set before opening, so the screen shows a badge labelled "3".
			ACS_Wrapper.Instance.NotificationCount = 3;
			var screen = Open();
			Assert.True(screen.HelpShiftBadge.activeSelf);
			Assert.Equal("3", screen.HelpShiftBadgeLabel.nonLocalizedText);

			Tap(screen, "CustomerCareButton");
			// Opening customer care hides the badge.
			Assert.False(screen.HelpShiftBadge.activeSelf);

			Tap(screen, "AboutButton");
			var about = Object.FindObjectOfType<ScrollableDialog>();
			Assert.Contains(AJavaTools.GameInfo.GetVersionName(), about.Message.nonLocalizedText);
			// The about text ends with " : " followed by the endpoint in upper case.
			Assert.EndsWith(" : " + Env.ids.telbeToEndPoint.ToString().ToUpper(), about.Message.nonLocalizedText);
			about.OnOKTapped();
			Tap(screen, "CreditsButton");
			var credits = Object.FindObjectOfType<ScrollableDialog>();
			Assert.Contains("Android:", credits.Message.nonLocalizedText);
			credits.OnOKTapped();
			Tap(screen, "SecretButton");
			var secret = Object.FindObjectOfType<ScrollableDialog>();
			Assert.Equal(Zenmetor.Localization.Strings.GetString(Env.ids.SecretInfoText), secret.Message.nonLocalizedText);
			secret.OnOKTapped();

			// Logged captures log output, so each link's OpenURL line can be checked in order.
			string log = Logged(() =>
			{
				Tap(screen, "LicensesButton");
				Tap(screen, "SupportButton");
			});
			Assert.Contains("OpenURL: https://www.example.com/licenses#contractkiller3" + Environment.NewLine + "OpenURL: https://www.example.com/support" + Environment.NewLine, log);
		}
	}
}

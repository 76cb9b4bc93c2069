/*
 * Boots the whole game from a data folder through Game.Boot and runs engine frames until the
 * expected state holds. A new folder ends in the first tutorial mission. A returning player is
 * booted twice on one folder, with the tutorial marked complete in between, so the second boot
 * reads that save and opens the landing screen. The pause and offline tests run their long waits
 * in one-second frames, so the restart timers from the reference data expire in few steps.
 */
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.Platform;

namespace Tests.Start
{
	/// <summary>
	/// The start through Boot on the engine's runner, as the player host runs it.
	/// </summary>
	[Collection("Engine")]
	public class StartTests
	{
		private static bool FirstTutorialMissionStarted()
		{
			return Env.flags.Has(EnvFlags.GameStarted) && Env.tutorial != null
				&& Env.play.rules.gameState.ActiveMissionID == RefUtils.GetString(Env.play.reference, "tutorial_mission_001");
		}

		[Fact]
		public void NewDataFolderStartsTheFirstTutorialStep()
		{
			Game.Boot(Game.NewFolder());

			Assert.True(Runner.RunUntil(FirstTutorialMissionStarted, 60f));
			Assert.Equal(TutorialData.Step.Mission_001, Env.play.rules.gameState.TutorialData.step);
			Assert.Empty(Runner.Errors);
		}

		/// <summary>
		/// A new player whose tutorial the game marks done, started again on the same folder.
		/// </summary>
		private static void StartOnTheLandingScreen()
		{
			string data = Game.NewFolder();
			Game.Boot(data);
			Assert.True(Runner.RunUntil(FirstTutorialMissionStarted, 60f));
			// The second of frames gives the completed step time to reach the save before the
			// second Boot reads the same folder.
			Env.play.SetTutorialStep(TutorialData.Step.Completed);
			Runner.Run(1f);

			Game.Boot(data);

			Assert.True(Runner.RunUntil(Game.OnLandingScreen, 60f));
			Runner.Run(2f);
		}

		/// <summary>
		/// Runs the given virtual seconds in frames of a second each.
		/// </summary>
		private static void RunLong(float seconds)
		{
			float step = Runner.StepSeconds;
			// The finally block restores the frame length even if Run throws, so later tests do
			// not run in one-second frames.
			Runner.StepSeconds = 1f;
			try
			{
				Runner.Run(seconds);
			}
			finally
			{
				Runner.StepSeconds = step;
			}
		}

		[Fact]
		public void SavedPlayerWithTheTutorialDoneRestartsOnTheLandingScreen()
		{
			StartOnTheLandingScreen();

			Assert.Null(Env.tutorial);
			TopBoard top = ScreensManager.Instance.TopBoard;
			Assert.Equal(Strings.GetStringFormat("LID_PLAYER_LEVEL", Env.play.rules.GetPlayerLevel()), top.LvlLabel.nonLocalizedText);
			Assert.Equal(Env.play.rules.SoftCurrency.ToString("n0"), top.SoftCurrencyLabel.nonLocalizedText);
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void ResumingAfterALongPauseRestartsIntoTheMenu()
		{
			StartOnTheLandingScreen();
			var landing = ScreensManager.Instance.GetCurrentScreen();

			Runner.Pause(true);
			// Runs 10 s past the reference's pause limit. On resume the game is no longer started,
			// and it rebuilds the menu with a new landing screen; the old one tests equal to null
			// because it was destroyed.
			RunLong(RefUtils.GetFloat(Env.play.reference, "seconds_in_pause_to_restart_menu") + 10f);
			Runner.Pause(false);

			Assert.False(Env.flags.Has(EnvFlags.GameStarted));
			Assert.True(Runner.RunUntil(Game.OnLandingScreen, 30f));
			Assert.True(landing == null);
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void OfflineInTheMenuTheNetworkErrorRetryRestartsTheGame()
		{
			StartOnTheLandingScreen();
			// The connection status is static, and the finally block sets it back to WiFi so other
			// tests do not start offline.
			Networking.connectionStatus = Networking.InternetConnectionStatus.Offline;
			try
			{
				RunLong(RefUtils.GetFloat(Env.play.reference, "seconds_in_menu_to_restart_popup") + 10f);
				var dialog = Assert.IsType<NetworkErrorDialog>(ModalDialog.Top);
				Networking.connectionStatus = Networking.InternetConnectionStatus.WiFi;

				// The status is back online before Retry is clicked, so the restarted game can
				// reach the landing screen.
				dialog.transform.Find("Button").gameObject.SendMessage("OnClick");

				Assert.False(Env.flags.Has(EnvFlags.GameStarted));
				Assert.True(Runner.RunUntil(Game.OnLandingScreen, 30f));
				Assert.Empty(Runner.Errors);
			}
			finally
			{
				Networking.connectionStatus = Networking.InternetConnectionStatus.WiFi;
			}
		}
	}
}

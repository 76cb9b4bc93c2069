using System;
using System.IO;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Start
{
	/// <summary>
	/// The start through Boot on the engine's runner, as the player host runs it.
	/// </summary>
	[Collection("Engine")]
	public class StartTests
	{
		/// <summary>
		/// Creates the boot object on a fresh engine over the data folder. Env outlives the engine in
		/// one process, so a later start goes through the game's own full restart.
		/// </summary>
		private static void Boot(string data)
		{
			Runner.Reset();
			Runner.DataPath = data;
			bool running = Env.flags.Has(EnvFlags.EnvRunning);
			new GameObject("Boot").AddComponent<Boot>();
			if (running)
			{
				Runner.Step();
				Env.Restart();
			}
		}

		private static string NewFolder()
		{
			return Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
		}

		private static bool FirstTutorialMissionStarted()
		{
			return Env.flags.Has(EnvFlags.GameStarted) && Env.tutorial != null
				&& Env.play.rules.gameState.ActiveMissionID == RefUtils.GetString(Env.play.reference, "tutorial_mission_001");
		}

		private static bool OnLandingScreen()
		{
			return Env.flags.Has(EnvFlags.GameStarted) && ScreensManager.Exists() && ScreensManager.Instance.GetCurrentScreen() is LandingScreen;
		}

		[Fact]
		public void NewDataFolderStartsTheFirstTutorialStep()
		{
			Boot(NewFolder());

			Assert.True(Runner.RunUntil(FirstTutorialMissionStarted, 60f));
			Assert.Equal(TutorialData.Step.Mission_001, Env.play.rules.gameState.TutorialData.step);
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void SavedPlayerWithTheTutorialDoneRestartsOnTheLandingScreen()
		{
			string data = NewFolder();
			Boot(data);
			Assert.True(Runner.RunUntil(FirstTutorialMissionStarted, 60f));
			Env.play.SetTutorialStep(TutorialData.Step.Completed);
			Runner.Run(1f);

			Boot(data);

			Assert.True(Runner.RunUntil(OnLandingScreen, 60f));
			Runner.Run(2f);
			Assert.Null(Env.tutorial);
			TopBoard top = ScreensManager.Instance.TopBoard;
			Assert.Equal(Env.play.rules.SoftCurrency.ToString("n0"), top.SoftCurrencyLabel.nonLocalizedText);
			Assert.Empty(Runner.Errors);
		}
	}
}

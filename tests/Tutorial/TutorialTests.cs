/*
 * Plays the whole tutorial from a fresh save by booting the game, waiting on the engine's runner
 * and sending press and click messages to scene objects found by path. Find waits up to 60 seconds
 * for a path and then one more second; Tap and HoldFire build on it, and FinishMission chains them
 * once per mission. The test checks the saved tutorial step at each stage, then boots the same
 * save folder again to see the tutorial stay finished.
 */
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Tests.Start;

namespace Tests.Tutorial
{
	/// <summary>
	/// The tutorial played by a new player on the engine's runner, with taps sent to the views.
	/// </summary>
	[Collection("Engine")]
	public class TutorialTests
	{
		/// <summary>Waits for the object and a second more, as a player looks before tapping.</summary>
		private static GameObject Find(string path)
		{
			// The path doubles as the assertion message, so a timeout names the object that never
			// appeared.
			Assert.True(Runner.RunUntil(() => GameObject.Find(path) != null, 60f), path);
			Runner.Run(1f);
			return GameObject.Find(path);
		}

		private static void Tap(string path)
		{
			var target = Find(path);
			// Press, release, then click, as a real tap would arrive; DontRequireReceiver keeps
			// objects without a handler from raising an error.
			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		private static void HoldFire()
		{
			// Only the press is sent, never the release, so fire stays held while the following
			// Tap waits for the result dialog.
			Find("HUD/FireButton").SendMessage("OnPress", true);
		}

		/// <summary>Holds fire until the result dialog, then claims it (and a level-up).</summary>
		private static void FinishMission()
		{
			HoldFire();
			Tap("ResultDialog(Clone)/NextButton");
			Runner.Run(3f);
			// The level-up dialog does not come after every mission, so it is looked for once,
			// three seconds after Next.
			if (GameObject.Find("LevelUpDialog(Clone)") != null)
			{
				Tap("LevelUpDialog(Clone)/ButtonOk");
			}
		}

		[Fact]
		public void NewPlayerPlaysTheTutorialThroughToTheMenuAndKeepsItDone()
		{
			string data = Game.NewFolder();
			Game.Boot(data);
			// The first mission has started once gameplay is active with a tutorial running.
			Assert.True(Runner.RunUntil(() => Env.tutorial != null && GameplayController.isGameplayActive, 60f));
			FinishMission();
			FinishMission();
			FinishMission();

			Assert.Equal(TutorialData.Step.Mission_004, Env.play.rules.gameState.TutorialData.step);
			Tap("HUD/MovementButtons/ForwardArrow");
			// A horizontal drag of -14 is sent through the messenger before the knife rounds.
			GameMessenger.Get<MessageDrag>().Send(new Vector2(-14f, 0));
			for (int guard = 0; guard < 2; guard++)
			{
				Tap("HUD/KnifeButton");
				Tap("HUD/TouchInput");
			}
			Tap("HUD/TouchInput");
			FinishMission();

			Assert.Equal(TutorialData.Step.Mission_005, Env.play.rules.gameState.TutorialData.step);
			HoldFire();
			Tap("StoryDialog(Clone)/ButtonOk");
			Tap("HUD/LawRocketButton");
			FinishMission();
			FinishMission();

			Tap("ScreensManager/BottomBoard/PVP");
			Tap("StoryDialog(Clone)/ButtonOk");
			Tap("NicknameDialog(Clone)/ButtonOk");
			// The Find button is tapped only after the nickname dialog has closed, waiting at most
			// five seconds.
			Assert.True(Runner.RunUntil(() => GameObject.Find("NicknameDialog(Clone)") == null, 5f));
			Tap("PVPLandingScreen(Clone)/CommonPanel/FindButton/ButtonBuy");
			Tap("PVPMatchupScreen(Clone)/Attack");
			Tap("StoryDialog(Clone)/ButtonOk");
			FinishMission();
			// Complete here is not the final step; Completed comes only after the menu steps
			// below.
			Assert.Equal(TutorialData.Step.Complete, Env.play.rules.gameState.TutorialData.step);

			Tap("ScreensManager/BottomBoard/Home");
			Tap("StoryDialog(Clone)/ButtonOk");
			Tap("StandardDialog(Clone)/OkGroup/ButtonOk");
			Tap("StoryDialog(Clone)/ButtonOk");
			Tap("ScreensManager/BottomBoard/Store");
			Tap("ScreensManager/BottomBoard/Home");
			Tap("LandingScreen(Clone)/CollectButton");
			Runner.Run(1f);
			Assert.True(Game.OnLandingScreen());
			Assert.Null(Env.tutorial);
			Assert.False(TutorialProps.InProgress);
			Assert.Equal(TutorialData.Step.Completed, Env.play.rules.gameState.TutorialData.step);
			Assert.Empty(Runner.Errors);

			// Booting the same folder reads the save written by the run above.
			Game.Boot(data);
			Assert.True(Runner.RunUntil(Game.OnLandingScreen, 60f));
			Assert.Null(Env.tutorial);
			Assert.Empty(Runner.Errors);
		}
	}
}

using Tests.Start;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Tests.Online
{
	/// <summary>
	/// The PvP event the game server runs online: its board on the Leaderboards tab, the event on the
	/// PvP screen, and its rank reward once it has ended.
	/// </summary>
	[Collection("Engine")]
	public class EventTests : Start.Online
	{
		private static ScreensManager Screens { get { return ScreensManager.Instance; } }

		private static void Click(GameObject go)
		{
			go.SendMessage("OnClick");
			Runner.Run(2f);
		}

		/// <summary>From the landing screen: a duel found on the PvP screen, won with the fire button held.</summary>
		private static void WinADuel()
		{
			Click(Screens.BottomBoard.PVPButton.gameObject);
			Object.FindObjectOfType<NicknameDialog>().OnOKTapped();
			Assert.True(Until(() => Screens.GetCurrentScreen() is PVPLandingScreen && Object.FindObjectOfType<NicknameDialog>() == null));
			Click(((PVPLandingScreen)Screens.GetCurrentScreen()).CommonPanel.FindButton.transform.Find("ButtonBuy").gameObject);
			Assert.True(Until(() => Screens.GetCurrentScreen() is PVPMatchupScreen));
			((PVPMatchupScreen)Screens.GetCurrentScreen()).OnAttack();
			Assert.True(Until(() => GameObject.Find("HUD/FireButton") != null));
			GameObject.Find("HUD/FireButton").SendMessage("OnPress", true);
			Assert.True(Until(() => Object.FindObjectOfType<ResultDialog>() != null, 120f));
			Object.FindObjectOfType<ResultDialog>().OnNextTapped();
			Assert.True(Until(() => Screens != null && Screens.GetCurrentScreen() is PVPLandingScreen));
		}

		[Fact]
		public void ADuelsVPIsThePlayersRowOnTheLeaderboardsTab()
		{
			Boot(NewFolder(s => s.TutorialData.step = TutorialData.Step.Completed));
			Assert.True(Until(OnLandingScreen));
			WinADuel();
			var pvp = (PVPLandingScreen)Screens.GetCurrentScreen();
			Assert.True(pvp.EventPanel.EventGroup.activeSelf);
			Assert.Equal(Strings.GetString("LID_PVP_EVENT"), pvp.EventPanel.Name.nonLocalizedText);

			Click(Screens.BottomBoard.SocialButton.gameObject);
			var social = (SocialScreen)Screens.GetCurrentScreen();
			social.OnLeaderboardsSelected();
			Assert.True(Until(() => social.UIGrid.GetComponentsInChildren<LeaderboardPlate>().Length > 0, 5f));

			// The player's own row is the one tinted.
			var row = Assert.Single(social.UIGrid.GetComponentsInChildren<LeaderboardPlate>(), r => r.Border.color == r.PlayerColor);
			Assert.Equal(Env.play.rules.gameState.pvpWinPoints.ToString(), row.Score.nonLocalizedText);
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void AnEventThatEndsBringsItsRankRewardWhichIsKeptAfterARestart()
		{
			string data = NewFolder(s => s.TutorialData.step = TutorialData.Step.Completed);
			Boot(data);
			Assert.True(Until(OnLandingScreen));
			WinADuel();
			int hc = Env.play.rules.HardCurrency;

			// A day in the background: the round the player fought in ends, and the game restarts on resume.
			Runner.Pause(true);
			float step = Runner.StepSeconds;
			Runner.StepSeconds = 1f;
			Runner.Run(25 * 3600);
			Runner.StepSeconds = step;
			Runner.Pause(false);

			Assert.True(Until(() => OnLandingScreen() && ModalDialog.Top is PVPEventRewardDialog));
			Runner.Run(1f);
			Assert.IsType<PVPEventRewardDialog>(ModalDialog.Top);
			PVPEventRewardRef reward = Env.play.rules.GetRewardForPlace("TopScoreAP_event", 1);
			Assert.Equal(hc + reward.hc, Env.play.rules.HardCurrency);

			Boot(data);
			Assert.True(Until(OnLandingScreen));
			Assert.Equal(hc + reward.hc, Env.play.rules.HardCurrency);
			Assert.True(Env.play.rules.gameState.Inventory.HasWeapon("weapon_assault_02"));
			Assert.Empty(Runner.Errors);
		}
	}
}

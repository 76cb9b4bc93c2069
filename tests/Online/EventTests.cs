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
	/// The PvP event the game server runs online: the VP board on the Leaderboards tab, a duel's event
	/// points on the PvP screen with the score reward, and the rank reward once the event has ended.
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

		/// <summary>A player past the tutorial who has beaten the walled garden's bots, so a find brings a duel, with the event points given.</summary>
		private static string Duelist(int ap = 0)
		{
			return NewFolder(s =>
			{
				s.TutorialData.step = TutorialData.Step.Completed;
				s.PlayerData.CompletedMissions_02.Add(new CompletedMissionData("bot_1"));
				s.PlayerData.CompletedMissions_02.Add(new CompletedMissionData("bot_2"));
				s.AP = ap;
			});
		}

		/// <summary>From the landing screen: the nickname given, a duel found on the PvP screen and won with the fire button tapped; answers its result dialog.</summary>
		private static ResultDialog WinADuel(string nickname = "Agent")
		{
			Click(Screens.BottomBoard.PVPButton.gameObject);
			NicknameDialog dialog = Object.FindObjectOfType<NicknameDialog>();
			dialog.Input.value = nickname;
			dialog.OnOKTapped();
			Assert.True(Until(() => Screens.GetCurrentScreen() is PVPLandingScreen && Object.FindObjectOfType<NicknameDialog>() == null));
			Click(((PVPLandingScreen)Screens.GetCurrentScreen()).CommonPanel.FindButton.transform.Find("ButtonBuy").gameObject);
			Assert.True(Until(() => Screens.GetCurrentScreen() is PVPMatchupScreen));
			((PVPMatchupScreen)Screens.GetCurrentScreen()).OnAttack();
			Assert.True(Until(() => GameObject.Find("HUD/FireButton") != null));
			Assert.True(Until(() =>
			{
				GameObject fire = GameObject.Find("HUD/FireButton");
				if (fire != null)
				{
					fire.SendMessage("OnPress", true);
					fire.SendMessage("OnPress", false);
					fire.SendMessage("OnClick");
				}
				Runner.Run(1f);
				return Object.FindObjectOfType<ResultDialog>() != null;
			}, 120f));
			return Object.FindObjectOfType<ResultDialog>();
		}

		private static void Claim(ResultDialog result)
		{
			result.OnNextTapped();
			Assert.True(Until(() => Screens != null && Screens.GetCurrentScreen() is PVPLandingScreen));
		}

		[Fact]
		public void ADuelsVPIsThePlayersRowOnTheLeaderboardsTab()
		{
			Boot(Duelist());
			Assert.True(Until(OnLandingScreen));
			Claim(WinADuel("Vasya"));
			var pvp = (PVPLandingScreen)Screens.GetCurrentScreen();
			Assert.True(pvp.EventPanel.EventGroup.activeSelf);
			Assert.Equal(Strings.GetString("LID_PVP_EVENT"), pvp.EventPanel.Name.nonLocalizedText);

			Click(Screens.BottomBoard.SocialButton.gameObject);
			var social = (SocialScreen)Screens.GetCurrentScreen();
			social.OnLeaderboardsSelected();
			Assert.True(Until(() => social.UIGrid.GetComponentsInChildren<LeaderboardPlate>().Length > 0, 5f));

			// The player's own row is the one tinted, under the nickname they gave.
			var row = Assert.Single(social.UIGrid.GetComponentsInChildren<LeaderboardPlate>(), r => r.Border.color == r.PlayerColor);
			Assert.Equal("Vasya", row.Name.nonLocalizedText);
			Assert.Equal(Env.play.rules.gameState.pvpWinPoints.ToString(), row.Score.nonLocalizedText);
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void ThePvPScreenShowsEachRankRewardOnceAfterTheNicknameIsGiven()
		{
			Boot(Duelist());
			Assert.True(Until(OnLandingScreen));
			Click(Screens.BottomBoard.PVPButton.gameObject);
			Object.FindObjectOfType<NicknameDialog>().OnOKTapped();
			Assert.True(Until(() => Object.FindObjectOfType<NicknameDialog>() == null));

			var pvp = (PVPLandingScreen)Screens.GetCurrentScreen();
			Assert.Equal(2, pvp.EventPanel.Grid.GetComponentsInChildren<PVPEventWeaponRewardPlate>().Length);
		}

		[Fact]
		public void AnEventWhoseRewardsPayNoCurrencyShowsAnEmptyBarWithItsScorePlateOnIt()
		{
			Boot(Duelist());
			Assert.True(Until(OnLandingScreen));
			Env.play.reference.Get<PVPEventRewardRef>("event_reward_score_100").sc = 0;
			Click(Screens.BottomBoard.PVPButton.gameObject);
			Object.FindObjectOfType<NicknameDialog>().OnOKTapped();
			Assert.True(Until(() => Object.FindObjectOfType<NicknameDialog>() == null));

			RewardsPage rewards = ((PVPLandingScreen)Screens.GetCurrentScreen()).EventPanel.Rewards;
			float half = rewards.Slider.foregroundWidget.width / 2f;
			Assert.Equal(0f, rewards.Slider.value);
			Assert.InRange(rewards.Progress.GetChild(0).localPosition.x, -half, half);
		}

		[Fact]
		public void AnEventThatEndsBringsItsRankRewardWhichIsKeptAfterARestart()
		{
			string data = Duelist();
			Boot(data);
			Assert.True(Until(OnLandingScreen));
			Claim(WinADuel());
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

		[Fact]
		public void ADuelsEventPointsShowAndPastAHundredBringTheScoreRewardWhichIsKeptAfterARestart()
		{
			string data = Duelist(60);
			Boot(data);
			Assert.True(Until(OnLandingScreen));
			// The find's price is paid, the score reward's 500 SC earned.
			int sc = Env.play.rules.SoftCurrency - Env.play.rules.GetPvpFindPrice() + 500;
			ResultDialog result = WinADuel();
			Runner.Run(5f);
			Assert.Equal("60", result.transform.Find("Rewards/R2/APResultRewardPlate(Clone)/Amount").GetComponent<UILabel>().text);

			result.OnNextTapped();
			Assert.True(Until(() => ModalDialog.Top is PVPEventRewardDialog));
			((PVPEventRewardDialog)ModalDialog.Top).OnClaimTapped();
			Assert.True(Until(() => Screens != null && Screens.GetCurrentScreen() is PVPLandingScreen));
			Assert.Equal("120", ((PVPLandingScreen)Screens.GetCurrentScreen()).EventPanel.Points.nonLocalizedText);
			Assert.Equal(sc, Env.play.rules.SoftCurrency);

			Boot(data);
			Assert.True(Until(OnLandingScreen));
			Assert.Equal(sc, Env.play.rules.SoftCurrency);
			Assert.Empty(Runner.Errors);
		}
	}
}

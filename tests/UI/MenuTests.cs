/*
 * InMenu's constructor, which runs before each test, boots a new save with the tutorial step
 * Completed, waits up to 60 seconds for the landing screen and runs two seconds more. MenuTests
 * then drives ScreensManager: switching and going back, the bottom board's tabs and the landing
 * screen's buttons. Logged captures what is written to the console while an action runs, so tests
 * can read the effect of buttons that only print.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

namespace Tests.UI
{
	/// <summary>
	/// Each test boots a fresh game, from a new player's save with the tutorial done, until the menu
	/// shows its landing screen and the start's own pop-ups (the battle log) have come.
	/// </summary>
	public abstract class InMenu
	{
		protected InMenu()
		{
			Game.Boot(Game.NewFolder(s => s.TutorialData.step = TutorialData.Step.Completed));
			Assert.True(Runner.RunUntil(Game.OnLandingScreen, 60f));
			Runner.Run(2f);
		}

		/// <summary>
		/// What the game and the device print while action runs.
		/// </summary>
		protected static string Logged(Action action)
		{
			var log = new StringWriter();
			var stdout = Console.Out;
			Console.SetOut(log);
			try
			{
				action();
			}
			finally
			{
				// Restored in finally, so a throwing action still leaves later output going to the
				// original writer.
				Console.SetOut(stdout);
			}
			return log.ToString();
		}
	}

	[Collection("Engine")]
	public class MenuTests : InMenu
	{
		private readonly ScreensManager _screens;

		public MenuTests()
		{
			// The base constructor has already booted the game by this point, so the instance
			// belongs to this test's boot.
			_screens = ScreensManager.Instance;
		}

		[Fact]
		public void SwitchToThenGoBackReturnsToThePreviousScreen()
		{
			var opened = new List<BaseScreen>();
			Action<BaseScreen> onOpened = s => opened.Add(s);
			BaseScreen.OnScreenOpened += onOpened;
			try
			{
				_screens.SwitchTo<LandingScreen>(true);
				var landing = _screens.GetCurrentScreen();
				_screens.SwitchTo<PVECampaignScreen>();
				var campaign = _screens.GetCurrentScreen();
				Runner.Step();

				Assert.IsType<PVECampaignScreen>(campaign);
				// Switching away destroyed the landing screen, which Unity's == reports as null.
				Assert.True(landing == null);

				_screens.GoBack();
				Runner.Step();

				Assert.IsType<LandingScreen>(_screens.GetCurrentScreen());
				Assert.True(campaign == null);
				// The three openings are the first landing screen, the campaign and a new landing
				// screen from GoBack.
				Assert.Equal(3, opened.Count);
				Assert.Same(campaign, opened[1]);
				Assert.Same(_screens.GetCurrentScreen(), opened[2]);
			}
			finally
			{
				BaseScreen.OnScreenOpened -= onOpened;
			}
		}

		[Fact]
		public void PlayOnTheLandingScreenOpensTheCampaignMap()
		{
			_screens.SwitchTo<LandingScreen>(true);
			Runner.Step();

			_screens.BottomBoard.PlayButton.SendMessage("OnClick");
			Runner.Step();

			var campaign = Assert.IsType<PVECampaignScreen>(_screens.GetCurrentScreen());
			Assert.False(campaign.IsReorganizing);
			Assert.NotEmpty(campaign.MissionsGrid.GetComponentsInChildren<PVECampaignMissionPlate>());
			// The Play button is hidden while the campaign map is showing.
			Assert.False(_screens.BottomBoard.PlayButton.activeSelf);
		}

		[Fact]
		public void TheLandingScreensGameServicesAndMoreGamesButtonsAnswer()
		{
			var landing = _screens.GetCurrentScreen().transform;
			Assert.False(landing.Find("GPGS_SignIn_Button(Clone)").gameObject.activeSelf);

			string log = Logged(() =>
			{
				foreach (string button in new[] { "GPGS_Achievement_Button(Clone)", "GPGS_Leaderboard_Button(Clone)", "GPGS_Controller_Button(Clone)", "MoreGamesButton" })
				{
					landing.Find(button).gameObject.SendMessage("OnClick");
				}
			});
			// Only lines with these prefixes are kept, each cut at its first colon; the controller
			// button is expected to log leaderboards too, hence the repeat.
			var answers = log.Split(Environment.NewLine).Where(l => l.StartsWith("[ASocial]") || l.StartsWith("[Marketplace]")).Select(l => l.Split(':')[0]);
			Assert.Equal(new[] { "[ASocial] achievements", "[ASocial] leaderboards", "[ASocial] leaderboards", "[Marketplace] LaunchGetMoreGames" }, answers);
		}

		[Fact]
		public void TheBottomBoardsTabsEndInsideTheScreen()
		{
			var board = _screens.BottomBoard;
			// The layout places every tab but a hidden VIP tab; the Play button takes the Campaign tab's place.
			var tabs = board.TabControl.Items.Where(t => t != board.VIPButton || t.gameObject.activeSelf);

			// A tab's right edge is its local x plus half its collider width, so x 300 with width
			// 100 gives 350, which must lie between 0 and half the screen width.
			float right = tabs.Max(t => t.transform.localPosition.x + t.GetComponent<BoxCollider>().size.x / 2);
			Assert.InRange(right, 0f, Screen.width / 2f);
		}

		[Fact]
		public void TabsSwitchScreensAndACachedScreenIsReused()
		{
			var board = _screens.BottomBoard;
			board.StoreButton.SendMessage("OnClick");
			Runner.Step();
			var store = Assert.IsType<StoreCategoriesScreen>(_screens.GetCurrentScreen());
			Assert.True(board.StoreButton.IsSelected);

			board.BaseButton.SendMessage("OnClick");
			Runner.Step();
			var upgrades = Assert.IsType<UpgradesScreen>(_screens.GetCurrentScreen());
			Assert.NotEmpty(upgrades.UpgradesGrid.GetComponentsInChildren<UpgradePlate>());
			// The store screen is deactivated rather than destroyed, so it can be shown again.
			Assert.False(store.gameObject.activeSelf);

			board.StoreButton.SendMessage("OnClick");
			Runner.Step();
			// Opening the store again reuses that same instance, while the upgrades screen left
			// behind is destroyed.
			Assert.Same(store, _screens.GetCurrentScreen());
			Assert.True(upgrades == null);
		}
	}
}

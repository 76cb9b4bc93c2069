using System;
using System.Collections.Generic;
using System.IO;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;

namespace Tests.UI
{
	/// <summary>
	/// Boots the game once, from a save whose tutorial is done, until the menu shows its landing
	/// screen.
	/// </summary>
	public class MenuFixture
	{
		public MenuFixture()
		{
			Runner.Reset();
			Runner.DataPath = Path.Combine(Path.GetTempPath(), "ui-menu-" + Guid.NewGuid().ToString("N"));
			var play = new Play();
			play.AssignReference(Resources.Load<TextAsset>("Reference").bytes);
			var state = GameStateFactory.CreateInitial(play.reference);
			state.TutorialData.step = TutorialData.Step.Completed;
			File.WriteAllText(CGSOffline.SavePath, JSONCodec.Encode(state, true));

			new GameObject("Boot").AddComponent<Boot>();
			Assert.True(Runner.RunUntil(() => Env.flags.Has(EnvFlags.PlayStateLoaded), 60f));
			// The menu is loaded by the start flow; if the flow is still busy, it is loaded here.
			if (!Runner.RunUntil(InMenu, 30f))
			{
				LevelLoader.LoadMenu();
			}
			Assert.True(Runner.RunUntil(InMenu, 10f));
		}

		private static bool InMenu()
		{
			return ScreensManager.Exists() && ScreensManager.Instance.GetCurrentScreen() is LandingScreen;
		}
	}

	[Collection("Engine")]
	public class MenuTests : IClassFixture<MenuFixture>
	{
		private readonly ScreensManager _screens = ScreensManager.Instance;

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
				Assert.True(landing == null);

				_screens.GoBack();
				Runner.Step();

				Assert.IsType<LandingScreen>(_screens.GetCurrentScreen());
				Assert.True(campaign == null);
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
			Assert.False(_screens.BottomBoard.PlayButton.activeSelf);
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
			Assert.False(store.gameObject.activeSelf);

			board.StoreButton.SendMessage("OnClick");
			Runner.Step();
			Assert.Same(store, _screens.GetCurrentScreen());
			Assert.True(upgrades == null);
		}
	}
}

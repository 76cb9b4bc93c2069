/*
 * Boots the game from a save written through Game.NewFolder with a change, then waits for the
 * offer dialog that the start brings up. One save has the tutorial done and a limited-time offer
 * that lasts 48 hours. The other starts in a trial tutorial mission, which the test ends by
 * pressing fire so the one-time offer shows back in the menu. Each purchase goes through
 * StoreTests.BuyOn and is checked in the live rules and in the save read back by ModelFixture.
 */
using System;
using System.Linq;
using Tests.Model;
using Tests.Start;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

namespace Tests.Store
{
	/// <summary>
	/// Offers the menu shows as it opens, each test from its own saved player through the game's start.
	/// </summary>
	[Collection("Engine")]
	public class OfferTests
	{
		private static PlayRules Rules { get { return Env.play.rules; } }

		private static T Shown<T>() where T : ModalDialogContent
		{
			// Waits up to 60 s of frames for the dialog, naming the type if it never comes, then
			// runs one more second so the dialog can fill in.
			Assert.True(Runner.RunUntil(() => UnityEngine.Object.FindObjectOfType<T>() != null, 60f), typeof(T).Name);
			Runner.Run(1f);
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		[Fact]
		public void TheActiveLimitedTimeOfferShowsAsTheMenuOpensAndSellsAPack()
		{
			Game.Boot(Game.NewFolder(s =>
			{
				s.TutorialData.step = TutorialData.Step.Completed;
				s.WatchdogItems.Add(new WatchdogItem { Id = "offer_limited_level_2", ExpirationTime = DateTime.UtcNow.AddHours(48) });
			}));

			var dialog = Shown<LimitedTimeOfferDialog>();
			var plates = dialog.GetComponentsInChildren<ItemPackContentPlate>();
			Assert.True(Game.OnLandingScreen());
			Assert.Equal(new[] { "pack_offer_sniper", "pack_offer_assault" }, plates.Select(p => p.Item.id));
			// The offer was saved to end 48 hours out, and a few seconds pass during the start, so
			// the label reads 1d 23:5 followed by the last seconds digit.
			Assert.StartsWith("Time left: 1d 23:5", dialog.TimeLeft.nonLocalizedText);
			StoreTests.BuyOn(plates[0]);

			Assert.True(dialog == null);
			// The pack costs all of the new player's hard currency.
			Assert.Equal(0, Rules.HardCurrency);
			Assert.True(Rules.gameState.Inventory.HasWeapon("weapon_sniper_02"));
			Assert.Equal(0, ModelFixture.Saved().Inventory.HardCurrency);
			Assert.Contains("weapon_sniper_02", ModelFixture.Saved().Inventory.Weapons);
		}

		[Fact]
		public void TheTrialMissionsOneTimeOfferShowsBackInTheMenuAndBuysAndEquipsItsWeapon()
		{
			Game.Boot(Game.NewFolder(s =>
			{
				s.TutorialData.step = TutorialData.Step.Mission_1001;
				s.Inventory.HardCurrency = 30;
			}));
			Assert.True(Runner.RunUntil(() => GameplayController.isGameplayActive, 60f));
			Assert.Equal("mission_tutorial_1001", Rules.gameState.LastPlayedMissionID);
			// OnPress with true presses the HUD fire button; in the trial mission this leads to
			// the result dialog.
			GameObject.Find("HUD/FireButton").SendMessage("OnPress", true);
			Assert.True(Runner.RunUntil(() => UnityEngine.Object.FindObjectOfType<ResultDialog>() != null, 60f));
			Runner.Run(1f);
			UnityEngine.Object.FindObjectOfType<ResultDialog>().OnNextTapped();

			var dialog = Shown<OneTimeOfferDialogItem>();
			Assert.True(ScreensManager.Exists());
			Assert.True(dialog.Trial.activeSelf);
			StoreTests.BuyOn(dialog.Plate);

			Assert.True(dialog == null);
			Assert.Equal(0, Rules.HardCurrency);
			Assert.True(Rules.gameState.Inventory.IsItemEquipped("weapon_sniper_02"));
			Assert.Equal(0, ModelFixture.Saved().Inventory.HardCurrency);
			Assert.Contains("weapon_sniper_02", ModelFixture.Saved().Inventory.EquippedWeapons);
		}
	}
}

/*
 * Drives the PVP and campaign menus through their UI in the "Engine" collection, starting from the
 * menu state the InMenu base sets up. One test walks the whole PVP loop: nickname entry, energy
 * gating, matchup, the mission HUD with damage, pause, forfeit and the result dialog back to the
 * hub. Other tests check walled-garden bot finds, the short-range matchup view and its lock
 * expiry, and a find-next refused for lack of currency. The last test covers a forfeited campaign
 * mission. Click and Runner.Run give screens and server answers time to settle between asserts.
 */
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.Localization;
using Tests.Start;
using Tests.UI;

namespace Tests.Social
{
	[Collection("Engine")]
	public class PvpTests : InMenu
	{
		// Read on each use: a mission reloads the menu and its manager.
		private static ScreensManager _screens { get { return ScreensManager.Instance; } }

		/// <summary>
		/// Sends the message a tap would send, then runs two seconds so screen changes and server
		/// answers finish before the next assert.
		/// </summary>
		private static void Click(GameObject go)
		{
			go.SendMessage("OnClick");
			Runner.Run(2f);
		}

		[Fact]
		public void HubFindAttackPauseForfeitAndResultReturnToTheHub()
		{
			_screens.SwitchTo<LandingScreen>(true);
			_screens.BottomBoard.PVPButton.SendMessage("OnClick");
			Runner.Run(2f);
			// The PVP button first asks for a nickname; after OK, the landing screen shows the
			// entered name.
			var nickname = Object.FindObjectOfType<NicknameDialog>();
			nickname.Input.value = "Hunter";
			nickname.OnOKTapped();
			Runner.Run(2f);
			var landing = Assert.IsType<PVPLandingScreen>(_screens.GetCurrentScreen());
			Assert.Equal("Hunter", landing.CommonPanel.Nickname.nonLocalizedText);

			// With no energy, find offers energy instead of a match.
			var data = Env.play.rules.gameState.PlayerData;
			int energy = data.EnergyBars;
			data.EnergyBars = 0;
			// With zero energy, find shows an EnergyDialog and the landing screen stays current.
			Click(landing.CommonPanel.FindButton.transform.Find("ButtonBuy").gameObject);
			// Energy is restored before the dialog is closed, so the next find can start a match.
			data.EnergyBars = energy;
			Object.FindObjectOfType<EnergyDialog>().Destroy();
			Assert.Same(landing, _screens.GetCurrentScreen());

			Click(landing.CommonPanel.FindButton.transform.Find("ButtonBuy").gameObject);
			var matchup = Assert.IsType<PVPMatchupScreen>(_screens.GetCurrentScreen());
			// The matchup screen shows the opponent name taken from static data.
			Assert.Equal(Env.staticData.OpponentName, matchup.EnemyName.nonLocalizedText);

			matchup.OnAttack();
			// Attack loads the HUD level and marks the mission as PVP.
			Runner.Run(5f);
			Assert.Equal("HUD", Application.loadedLevelName);
			Assert.True(PrototypeGame.Mission.IsPVP);

			var player = Object.FindObjectOfType<PlayerUnit>();
			var armor = ((ArmoredDestructible)player.destructible).GetArmor();
			// Ten points of damage are applied with no source. The bar target should equal hp /
			// maxHP, for example 90 / 100 = 0.9.
			player.destructible.ApplyDamage(null, new DamageDescription(10f), null);
			Runner.Run(1f);
			var health = GameObject.Find("PlayerHealth").GetComponent<PlayerHealthInfo>();
			Assert.Equal(player.destructible.hp / player.destructible.maxHP, health.Bar.Target);
			Assert.True(player.destructible.hp < player.destructible.maxHP);
			// The armor indicator is shown exactly when armor exists with durability above zero.
			Assert.Equal(armor != null && armor.GetDurability() > 0, health.transform.parent.Find("PlayerArmor").gameObject.activeSelf);

			// The pause button reacts to OnPress rather than OnClick; pausing sets the time scale
			// to 0, and Resume restores 1.
			GameObject.Find("PauseButton").SendMessage("OnPress", true);
			Runner.Run(1f);
			var pause = Object.FindObjectOfType<PauseDialog>();
			Assert.True(pause.gameObject.activeSelf);
			Assert.Equal(0f, Time.timeScale);
			Click(pause.transform.Find("ButtonResume").gameObject);
			Assert.False(pause.gameObject.activeSelf);
			Assert.Equal(1f, Time.timeScale);

			GameObject.Find("PauseButton").SendMessage("OnPress", true);
			Runner.Run(1f);
			Click(pause.ButtonExit);
			// Exit must be confirmed with Yes; the forfeit then ends in a defeat result with no
			// brag input.
			Object.FindObjectOfType<StandardDialog>().OnYes();
			Runner.Run(3f);
			var result = Object.FindObjectOfType<ResultDialog>();
			Assert.Equal(Strings.GetString("LID_DEFEAT"), result.Title.nonLocalizedText);
			Assert.False(result.BragInput.gameObject.activeSelf);

			result.OnNextTapped();
			// Next leaves the HUD and returns to the PVP landing screen, with no errors logged on
			// the way.
			Runner.Run(5f);
			Assert.IsType<PVPLandingScreen>(_screens.GetCurrentScreen());
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void WhileAWalledGardenBotIsCurrentEachFindFindsIt()
		{
			string current = Env.play.rules.GetCurrentWalledGardenBot().id;
			// Eight finds in a row all return the same bot, so a find never moves on to another
			// opponent while that bot is current.
			for (int i = 0; i < 8; i++)
			{
				Cmd_findOpponent.Response found = null;
				// TryToFindOpponent hands currency, price and conversion to its callback; the
				// callback passes them to FindOpponent with a null opponent id.
				Env.play.TryToFindOpponent((currency, price, withConversion) => Env.play.FindOpponent(null, currency, price, withConversion, r => found = r), null);
				Runner.Run(1f);
				Assert.Equal(current, found.duelData.opponentId);
			}
		}

		[Fact]
		public void ShortRangeMatchupWeighsTheHandgunAndShowsAHardFightThenExpires()
		{
			Cmd_findOpponent.Response found = null;
			// Asks for bot_2 explicitly, at price 0 in soft currency and with no conversion.
			Env.play.FindOpponent("bot_2", CountableItem.Type.sc, 0, false, r => found = r);
			Runner.Run(1f);
			// The setup callback hands the found opponent to the screen when it is switched to.
			_screens.SwitchTo<PVPMatchupScreen>(s => ((PVPMatchupScreen)s).Setup(found));
			Runner.Run(1f);
			var matchup = Assert.IsType<PVPMatchupScreen>(_screens.GetCurrentScreen());

			Assert.Empty(Runner.Errors);
			Assert.Equal(Strings.GetString("LID_SHORT_RANGE_ASSAULT"), matchup.RangeTitle.nonLocalizedText);
			// In a short-range fight, the attack power shown is the power of the equipped handgun.
			Assert.Equal(Env.play.GetPower(Env.play.rules.GetEquippedWeaponByType(WeaponType.Hgun)).ToString(), matchup.PlayerAttackPower.nonLocalizedText);
			Assert.True(matchup.RedBorder.activeSelf);
			Assert.False(matchup.FindNewTargetButton.gameObject.activeSelf);

			// Waiting the menu lock duration from the reference brings up the lock-expired dialog;
			// OK then leaves the matchup screen.
			Runner.Run(RefUtils.GetFloat(Env.play.reference, "attack_lock_duration_menu"));
			var expired = Object.FindObjectOfType<StandardDialog>();
			Assert.Equal(Strings.GetString("LID_LOCK_EXPIRED_TITLE"), expired.Title.nonLocalizedText);
			Click(expired.OkGroup.transform.Find("ButtonOk").gameObject);
			Assert.IsNotType<PVPMatchupScreen>(_screens.GetCurrentScreen());
		}

		[Fact]
		public void AFindNextRefusedForLackOfCurrencyKeepsTheAutoResolver()
		{
			Game.Boot(Game.NewFolder(s =>
			{
				s.TutorialData.step = TutorialData.Step.Completed;
				// With the nickname already changed, the PVP button leads straight to the landing
				// screen, as the cast below relies on.
				s.nicknameChanged = true;
				s.PlayerData.CompletedMissions_02.Add(new CompletedMissionData("bot_1"));
				s.PlayerData.CompletedMissions_02.Add(new CompletedMissionData("bot_2"));
				// Only five soft currency, which the find-next button leads into a currency
				// conversion dialog.
				s.Inventory.SoftCurrency = 5;
			}));
			// Waits up to sixty seconds for the fresh boot to reach the landing screen.
			Assert.True(Runner.RunUntil(Game.OnLandingScreen, 60f));
			Click(_screens.BottomBoard.PVPButton.gameObject);
			Click(((PVPLandingScreen)_screens.GetCurrentScreen()).CommonPanel.FindButton.transform.Find("ButtonBuy").gameObject);
			var matchup = Assert.IsType<PVPMatchupScreen>(_screens.GetCurrentScreen());

			Click(matchup.FindNewTargetButton.transform.Find("ButtonBuy").gameObject);
			// Closing the conversion dialog refuses the find-next.
			Object.FindObjectOfType<CurrencyConversionDialog>().Close();

			// The private _autoResolver field is read by reflection and must still be true after
			// the refusal.
			Assert.True((bool)typeof(Netflow).GetField("_autoResolver", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Env.netflow));
		}

		[Fact]
		public void ForfeitedCampaignMissionShowsADefeatWithItsObjectiveThenReturnsToTheMenu()
		{
			var mission = Env.play.reference.Get<MissionRef>("mission_1_01");
			_screens.SwitchTo<PVECampaignScreen>(true);
			((PVECampaignScreen)_screens.GetCurrentScreen()).StartMission(mission);
			Runner.Run(5f);
			Assert.Equal("HUD", Application.loadedLevelName);

			// Sends the Exit input through the messenger instead of the pause UI, which forfeits
			// the mission.
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Exit, true);
			Runner.Run(3f);
			var result = Object.FindObjectOfType<ResultDialog>();
			Assert.Equal(Strings.GetString("LID_DEFEAT"), result.Title.nonLocalizedText);
			// The kill-all objective shows only for a KillAll mission, and the PVP icon stays
			// hidden in a campaign result.
			Assert.Equal(mission.objective == ObjectiveType.KillAll, result.KillAllObjective.activeSelf);
			Assert.False(result.PVPIcon.activeSelf);

			result.OnNextTapped();
			Runner.Run(5f);
			Assert.NotNull(_screens.GetCurrentScreen());
			Assert.Empty(Runner.Errors);
		}
	}
}

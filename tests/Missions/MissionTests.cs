/*
 * Plays campaign and bot missions end to end in the gameplay scene, from the campaign map through
 * the result dialog back to a menu screen. Helpers drive the menu and HUD as a player would, by
 * sending UI messages and messenger input and turning the view by drags. Tests then assert on the
 * objective controller's result and final sequence, on the live GameState, and on the save file
 * read back by ModelFixture.Saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Tests.Model;
using Tests.UI;

namespace Tests.Missions
{
	/// <summary>
	/// Campaign missions played in the gameplay scene, from the campaign map to the result dialog
	/// and back to the menu.
	/// </summary>
	[Collection("Engine")]
	public class MissionTests : InMenu
	{
		/// <summary>
		/// The live state of the rules object; changes made here before a mission starts are what
		/// the mission sees.
		/// </summary>
		private static GameState State { get { return Env.play.rules.gameState; } }
		/// <summary>
		/// Looked up on every read, so it always reflects the current gameplay scene.
		/// </summary>
		private static ObjectiveController Controller { get { return GameplayController.ObjectiveController; } }

		private static PVECampaignScreen OpenCampaign()
		{
			ScreensManager.Instance.BottomBoard.PlayButton.SendMessage("OnClick");
			// A frame lets the campaign screen become current before it is read, and the cast
			// throws if another screen is current.
			Runner.Step();
			return (PVECampaignScreen)ScreensManager.Instance.GetCurrentScreen();
		}

		private static MissionRef Start(string id)
		{
			var mission = Env.play.reference.Get<MissionRef>(id);
			OpenCampaign().StartMission(mission);
			// Waits up to 30 seconds for gameplay to become active, then one more second so the
			// mission's start-up has run before the test acts.
			Assert.True(Runner.RunUntil(() => GameplayController.isGameplayActive, 30f));
			Runner.Run(1f);
			return mission;
		}

		private static void Press(string button)
		{
			// Sends only the press and the release, with no click and no frame, so the caller
			// decides when frames run.
			GameObject.Find(button).SendMessage("OnPress", true);
			GameObject.Find(button).SendMessage("OnPress", false);
		}

		private static void Fire(bool pressed)
		{
			// Fire input goes through the messenger as pressed or released and stays held until a
			// release is sent.
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, pressed);
		}

		/// <summary>A finger's drag over the HUD: at the default sensitivity a dot turns the view by 0.1° (0.05° zoomed).</summary>
		private static void Drag(float x, float y)
		{
			// For example, Drag(230f, 0) turns the view 23°, and Drag(-265.65f, 0) turns it
			// 26.565° the other way.
			GameObject.Find("TouchInput").SendMessage("OnDrag", new Vector2(x, y));
		}

		private static string Finish()
		{
			// With no type given, the wait is for the landing screen the campaign returns to.
			return Finish<LandingScreen>();
		}

		/// <summary>Waits for the result dialog, closes it (and a level-up) and returns its title.</summary>
		private static string Finish<TScreen>() where TScreen : BaseScreen
		{
			Assert.True(Runner.RunUntil(() => Object.FindObjectOfType<ResultDialog>() != null, 60f));
			var result = Object.FindObjectOfType<ResultDialog>();
			string title = result.Title.nonLocalizedText;
			// Next closes the result dialog; a level-up dialog may then appear, and it is closed
			// if it does.
			result.OnNextTapped();
			Runner.Run(1f);
			var levelUp = Object.FindObjectOfType<LevelUpDialog>();
			if (levelUp != null)
			{
				levelUp.OnOKTapped();
			}
			// Exists is checked first, so Instance is not read while no screen manager is present.
			Assert.True(Runner.RunUntil(() => ScreensManager.Exists() && ScreensManager.Instance.GetCurrentScreen() is TScreen, 30f));
			// Normal time must be restored on leaving, since a bullet camera slows it during the
			// mission.
			Assert.Equal(1f, Time.timeScale);
			return title;
		}

		private static RewardRef Reward(string id)
		{
			return Env.play.reference.Get<RewardRef>(id);
		}

		[Fact]
		public void AMissionTappedOnTheMapIsWonWithTheBulletCameraRewardedAndLeftForTheMenu()
		{
			// Currency and experience are read before the mission, so the rewards can be checked
			// as differences.
			int sc = State.Inventory.SoftCurrency;
			int xp = State.PlayerData.Experience;
			// Tapping the first mission plate starts whichever mission the map offers, and its id
			// is then read from LastPlayedMissionID.
			OpenCampaign().MissionsGrid.GetComponentInChildren<PVECampaignMissionPlate>().SendMessage("OnClick");
			Assert.True(Runner.RunUntil(() => GameplayController.isGameplayActive, 30f));
			var mission = Env.play.reference.Get<MissionRef>(State.LastPlayedMissionID);
			Assert.Equal(ObjectiveType.KillAll, mission.objective);

			// Holding fire with no aiming is enough to win this kill-all mission.
			Fire(true);
			Assert.True(Runner.RunUntil(() => Controller.Objective.Result != ObjectiveResult.None, 60f));
			Assert.Equal(ObjectiveResult.AllEnemiesKilled, Controller.Objective.Result);
			// The win ends in a bullet camera, and one frame later time runs slower than normal.
			Assert.IsType<BulletCamera>(Controller.FinalSequence);
			Runner.Step();
			Assert.True(Time.timeScale < 1f);
			Assert.True(Runner.RunUntil(() => Object.FindObjectOfType<ResultDialog>() != null, 60f));
			// Four more seconds pass before the killed count on the dialog is compared with the
			// objective's own count.
			Runner.Run(4f);
			string killed = ((ObjectiveKillAll)Controller.Objective).EnemiesKilled.ToString();
			Assert.Equal(killed, Object.FindObjectOfType<ResultDialog>().ValueKilled.nonLocalizedText);
			Assert.Equal(Strings.GetString("LID_VICTORY"), Finish());

			// Both amounts grow by exactly the win reward, so 500 soft currency before a 100
			// reward must become 600.
			var reward = Reward(mission.reward_id_win);
			Assert.Equal(sc + reward.sc, State.Inventory.SoftCurrency);
			Assert.Equal(xp + reward.xp, State.PlayerData.Experience);
			Assert.True(Env.play.rules.IsMissionCompleted(mission.id));
			// The completion must be in the save file too, not only in memory.
			Assert.Contains(ModelFixture.Saved().PlayerData.CompletedMissions_02, m => m.Id == mission.id);
			// The engine must have logged no errors during the whole run.
			Assert.Empty(Runner.Errors);
		}

		[Theory]
		[InlineData("mission_1_02", ObjectiveResult.BossKilled)]
		[InlineData("mission_1_03", ObjectiveResult.BossKilled)]
		[InlineData("mission_1_06", ObjectiveResult.BossKilled)]
		[InlineData("mission_1_07", ObjectiveResult.AllBombsPlanted)]
		[InlineData("mission_1_08", ObjectiveResult.ObjectsDestroyedWithTotalPrice)]
		[InlineData("mission_1_09", ObjectiveResult.LastNodeReached)]
		public void EachObjectiveIsWonItsOwnWay(string id, ObjectiveResult expected)
		{
			// Each case acts on the mission's objective type from the reference and not on its id.
			// The result is then checked from the int the game stores in PlayerPrefs.
			var mission = Start(id);
			switch (mission.objective)
			{
				case ObjectiveType.PlantBomb:
					// Fire is held until the player reaches Room2, then a press on the touch area
					// plants the bomb. The timer must still show the full secondary_time, and the
					// planting bar must be nearly full.
					Fire(true);
					Assert.True(Runner.RunUntil(() => GameplayController.CurrentRoom.name == "Room2", 30f));
					Fire(false);
					Press("TouchInput");
					Assert.True(Runner.RunUntil(() => Controller.Objective.Result != ObjectiveResult.None, 10f));
					Assert.Equal(mission.secondary_time, Controller.GetComponent<MissionTimer>().TimeLeft());
					Assert.True(Object.FindObjectOfType<PlantingBombIndicator>()._bar.value > 0.9f);
					break;
				case ObjectiveType.DestroyObject:
					var barrel = GameplayController.CurrentRoom.UnitController.Explosives[0];
					// A 230-dot drag turns 23° toward the room's first explosive before firing.
					Drag(230f, 0);
					Fire(true);
					Assert.True(Runner.RunUntil(() => barrel.Exploded, 10f));
					break;
				case ObjectiveType.KillBossOnly:
					// The boss stands between two guards, 26.6° to the left of the guard ahead.
					var units = GameplayController.CurrentRoom.UnitController.Units;
					// At 0.1° per dot, -265.65 dots turn 26.565°, which puts the boss in view;
					// only the boss dies, so both guards remain.
					Drag(-265.65f, 0);
					Fire(true);
					Assert.True(Runner.RunUntil(() => Controller.Objective.Result != ObjectiveResult.None, 10f));
					Assert.Equal(2, units.Count(u => u != null && !u.IsBoss));
					break;
				case ObjectiveType.KillBossWithHeadshot:
					// The guards fall first; the boss then comes alone at (-2, 0, 12), his head 0.7 above.
					Fire(true);
					Assert.True(Runner.RunUntil(() => GameplayController.CurrentRoom.name == "Room2" && GameplayController.CurrentRoom.UnitController.Units.Count == 0, 30f));
					Fire(false);
					Assert.True(Runner.RunUntil(() => GameplayController.CurrentRoom.UnitController.Units.Count == 1, 5f));
					Press("ZoomButton");
					// Zoomed, a dot turns only 0.05°, so this drag turns 9.4625° left and 3.293°
					// up. That matches atan(2/12) = 9.46° toward the boss and atan(0.7/12.17) =
					// 3.29° up to his head.
					Drag(-189.25f, 65.86f);
					Fire(true);
					break;
				case ObjectiveType.InfiltrateExit:
					// After the first press the mission tag shows 4 m to go, and the second press
					// moves on again.
					Press("ForwardArrow");
					Runner.Run(1f);
					Assert.Equal("4 m", Object.FindObjectOfType<MissionTag>().Distance.nonLocalizedText);
					Press("ForwardArrow");
					break;
				default:
					// Any other objective is won by holding fire; the wait only makes sure some
					// unit plate has shown its target part before Finish waits for the result.
					Fire(true);
					Assert.True(Runner.RunUntil(() => Object.FindObjectsOfType<Zenmetor.ContractKiller3.HUD.UnitPlate>().Any(p => p.TargetPart.activeSelf), 30f));
					break;
			}

			Assert.Equal(Strings.GetString("LID_VICTORY"), Finish());
			Assert.Equal(expected, (ObjectiveResult)PlayerPrefs.GetInt("LastMissionObjectiveResult"));
			Assert.True(Env.play.rules.IsMissionCompleted(id));
			Assert.Contains(ModelFixture.Saved().PlayerData.CompletedMissions_02, m => m.Id == id);
		}

		[Fact]
		public void ACountedDestroyObjectiveIsNotMetByFewerExplosionsThanItsCount()
		{
			// The shared reference is changed before the start, so the mission needs two destroyed
			// objects, and a single explosion must leave the result at None.
			Env.play.reference.Get<MissionRef>("mission_1_08").objective_parameter = "2";
			Start("mission_1_08");
			var barrel = GameplayController.CurrentRoom.UnitController.Explosives[0];
			Drag(230f, 0);
			Fire(true);
			Assert.True(Runner.RunUntil(() => barrel.Exploded, 10f));
			// An extra second gives the objective time to react to the explosion, so a None result
			// is not just a late update.
			Runner.Run(1f);

			Assert.Equal(1, ((ObjectiveDestroyObject)Controller.Objective).ObjectsDestroyed);
			Assert.Equal(ObjectiveResult.None, Controller.Objective.Result);
		}

		[Theory]
		[InlineData("mission_1_03", true, ObjectiveResult.WrongTargetKilled)]
		[InlineData("mission_1_06", true, ObjectiveResult.WrongWayKilled)]
		[InlineData("mission_1_01", false, ObjectiveResult.PlayerDied)]
		[InlineData("mission_1_09", false, ObjectiveResult.TimerExpired)]
		public void ALostMissionEndsWithTheFailSequenceAndTheLoseReward(string id, bool fire, ObjectiveResult expected)
		{
			// A loss must add only the lose reward's experience and must not add a completed
			// mission, so both values are recorded first.
			int xp = State.PlayerData.Experience;
			int completed = State.PlayerData.CompletedMissions_02.Count;
			var mission = Start(id);
			var story = Object.FindObjectOfType<StoryDialog>();
			// A story dialog opening the mission is closed first, so the objective can run.
			if (story != null)
			{
				story.OnOKTapped();
			}
			// Rows expecting a wrong kill hold fire, and the others leave fire released and wait
			// for the player's death or the timer.
			Fire(fire);
			Assert.True(Runner.RunUntil(() => Controller.Objective.Result != ObjectiveResult.None, 60f));

			Assert.Equal(expected, Controller.Objective.Result);
			var fail = Assert.IsType<PlayerFailSequence>(Controller.FinalSequence);
			// The fail sequence's PlayerDied flag is true for the PlayerDied row only.
			Assert.Equal(expected == ObjectiveResult.PlayerDied, fail.PlayerDied);
			Assert.Equal(Strings.GetString("LID_DEFEAT"), Finish());
			Assert.Equal(xp + Reward(mission.reward_id_lose).xp, State.PlayerData.Experience);
			Assert.Equal(completed, State.PlayerData.CompletedMissions_02.Count);
		}

		[Fact]
		public void AMissionWithNoLoseRewardIsLostWithNoneAndLeftForTheMenu()
		{
			int sc = State.Inventory.SoftCurrency;
			// With no lose reward, an exit still ends in defeat, leaves soft currency unchanged,
			// and clears the saved active mission.
			Env.play.reference.Get<MissionRef>("mission_1_01").reward_id_lose = null;
			Start("mission_1_01");
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Exit, true);

			Assert.Equal(Strings.GetString("LID_DEFEAT"), Finish());
			Assert.Null(ModelFixture.Saved().ActiveMissionID);
			Assert.Equal(sc, State.Inventory.SoftCurrency);
		}

		[Fact]
		public void TheStartStoryHoldsTheObjectiveAndCountdownWhichPauseFreezes()
		{
			Start("mission_1_01");
			var story = Object.FindObjectOfType<StoryDialog>();
			Assert.True(story.IsVisible());
			// While the story dialog is shown the controller has no MissionTimer, so the countdown
			// only starts after OK.
			Assert.Null(Controller.GetComponent<MissionTimer>());

			story.OnOKTapped();
			Runner.Run(1f);
			var timer = Controller.GetComponent<MissionTimer>();
			int left = timer.TimeLeft();
			Assert.Equal(Strings.GetString("LID_OBJECTIVE_KILLALL_START"), Object.FindObjectOfType<Zenmetor.ContractKiller3.HUD.GUIMessage>().Label.text);
			// One second after OK the countdown reads between 118 and 120 whole seconds.
			Assert.InRange(left, 118, 120);
			var scope = GameplayController.PlayerController.WeaponController.CurrentWeapon.HudScope;
			Assert.True(scope.activeSelf);
			// The weapon's HUD scope is shown and sits under an object named Scopes.
			Assert.Equal("Scopes", scope.transform.parent.name);

			Press("PauseButton");
			// Five seconds with the pause dialog open must leave the countdown unchanged.
			Runner.Run(5f);
			var pause = Object.FindObjectOfType<PauseDialog>();
			Assert.Equal(Strings.GetString("LID_OBJECTIVE_KILLALL_PAUSE"), pause.ObjectiveLabel.nonLocalizedText);
			Assert.Equal(left, timer.TimeLeft());
			pause.OnResumeClicked();
			Runner.Run(3f);
			// Three seconds after resuming, the countdown has dropped by 2 to 4, which allows for
			// rounding to whole seconds, so 119 becomes 115 to 117.
			Assert.InRange(timer.TimeLeft(), left - 4, left - 2);
			Assert.Equal(UIUtil.ToStringStyle1(System.TimeSpan.FromSeconds(timer.TimeLeft())), Object.FindObjectOfType<UITimerLabel>().Label.nonLocalizedText);

			// Exit input ends the mission as a defeat and returns to the menu.
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Exit, true);
			Assert.Equal(Strings.GetString("LID_DEFEAT"), Finish());
		}

		[Fact]
		public void APauseAfterTheObjectiveIsResolvedLeavesTheCountdownStopped()
		{
			Start("mission_1_01");
			Object.FindObjectOfType<StoryDialog>().OnOKTapped();
			Fire(true);
			Assert.True(Runner.RunUntil(() => Controller.Objective.Result != ObjectiveResult.None, 60f));
			// Once the objective has a result, a pause and resume must not restart the stopped
			// countdown.
			int left = Controller.GetComponent<MissionTimer>().TimeLeft();

			Press("PauseButton");
			Runner.Run(1f);
			Object.FindObjectOfType<PauseDialog>().OnResumeClicked();
			Runner.Run(5f);

			Assert.Equal(left, Controller.GetComponent<MissionTimer>().TimeLeft());
			Assert.Equal(ObjectiveResult.AllEnemiesKilled, Controller.Objective.Result);
		}

		[Fact]
		public void TheHudShowsFullHealthAndTheWornArmorsShareFromTheStartAndNoBombBar()
		{
			// Light armor with damage already suffered is worn, so the armor bar must show its
			// remaining share from the first frame.
			State.Inventory.AddArmor(new ArmorData { Id = "armor_light", SufferedDamage = 2f });
			State.Inventory.EquipArmor("armor_light");
			OpenCampaign().StartMission(Env.play.reference.Get<MissionRef>("mission_1_01"));
			Assert.True(Runner.RunUntil(() => GameplayController.isGameplayActive, 30f));

			Assert.Equal(1f, GameObject.Find("HUD/PlayerHealth").GetComponent<UISlider>().value);
			Assert.Equal(0.8f, GameObject.Find("HUD/PlayerArmor").GetComponent<UISlider>().value, 3);
			// No bomb-planting indicator may exist in this mission.
			Assert.Null(Object.FindObjectOfType<PlantingBombIndicator>());
		}

		[Fact]
		public void ACampaignMissionStartsWithNoEnergyAndSpendsNone()
		{
			// A campaign mission starts with no energy and leaves the bars at zero.
			State.PlayerData.EnergyBars = 0;
			Start("mission_1_01");
			Assert.Equal(0, State.PlayerData.EnergyBars);
		}

		[Fact]
		public void AnApplicationPauseHoldsTheMissionAndResumesOnThePauseDialog()
		{
			Start("mission_1_01");
			Object.FindObjectOfType<StoryDialog>().OnOKTapped();
			Runner.Run(3f);
			int left = Controller.GetComponent<MissionTimer>().TimeLeft();
			float health = GameObject.Find("HUD/PlayerHealth").GetComponent<UISlider>().value;

			// While the runner is paused for 30 seconds, the countdown and health must not change,
			// and after it resumes the pause dialog must be shown.
			Runner.Pause(true);
			Runner.Run(30f);
			Runner.Pause(false);
			Runner.Run(1f);

			Assert.NotNull(Object.FindObjectOfType<PauseDialog>());
			Assert.Equal(left, Controller.GetComponent<MissionTimer>().TimeLeft());
			Assert.Equal(health, GameObject.Find("HUD/PlayerHealth").GetComponent<UISlider>().value);
		}

		[Theory]
		[InlineData("item_knife_small_pack", CountableItem.Type.sc, 100, "KnifeButton", "TouchInput")]
		[InlineData("item_law_rocket_small_pack", CountableItem.Type.hc, 5, "LawRocketButton", "FireButton")]
		public void ATakenKnifeOrRocketKillsTheAimedGuardAndIsTakenFromTheSavedInventory(string pack, CountableItem.Type currency, int price, string button, string trigger)
		{
			// Each row buys a pack with its currency and price, then uses the item on the first
			// guard: the button selects the item and the trigger uses it. The count is read after
			// the purchase has settled, so the use must take exactly one.
			var storeItem = Env.play.reference.Get<StoreItemRef>(pack);
			string item = storeItem.Get_item_id();
			Env.play.BuyCountable(storeItem, currency, price, false);
			Runner.Run(1f);
			int count = State.Inventory.GetCountableItemCount(item);
			Start("mission_1_03");
			var guard = GameplayController.CurrentRoom.UnitController.Units[0];

			GameObject.Find(button).SendMessage("OnClick");
			Press(trigger);
			Runner.Run(1f);
			// Unity's == null is true for the destroyed guard.
			Assert.True(guard == null);
			Assert.Equal(count - 1, State.Inventory.GetCountableItemCount(item));

			Finish();
			// After Finish the decrement must also be in the save file.
			Assert.Equal(count - 1, ModelFixture.Saved().Inventory.GetCountableItemCount(item));
		}

		[Fact]
		public void ADragWithTheKnifeTakenDoesNotThrowIt()
		{
			var storeItem = Env.play.reference.Get<StoreItemRef>("item_knife_small_pack");
			Env.play.BuyCountable(storeItem, CountableItem.Type.sc, 100, false);
			Runner.Run(1f);
			int count = State.Inventory.GetCountableItemCount(storeItem.Get_item_id());
			Start("mission_1_03");

			GameObject.Find("KnifeButton").SendMessage("OnClick");
			// With the knife taken, a press, two 5-dot drags of 0.5° each and a release must not
			// use up a knife.
			GameObject.Find("TouchInput").SendMessage("OnPress", true);
			Drag(5f, 0);
			Drag(5f, 0);
			GameObject.Find("TouchInput").SendMessage("OnPress", false);
			Runner.Run(1f);

			Assert.Equal(count, State.Inventory.GetCountableItemCount(storeItem.Get_item_id()));
		}

		[Fact]
		public void AMedkitRestoresThePlayersHealthAndEndsItsHint()
		{
			string medkit = CountableItem.id(CountableItem.Type.medkit);
			Env.play.BuyCountable(Env.play.reference.Get<StoreItemRef>("item_medkit_small_pack"), CountableItem.Type.sc, 150, false);
			Runner.Run(1f);
			int medkits = State.Inventory.GetCountableItemCount(medkit);
			Start("mission_1_03");
			var protagonist = GameplayController.PlayerController.Protagonist;
			// The medkit hint is active at the start, and the test waits until the protagonist has
			// taken damage so a medkit has something to restore.
			Assert.IsType<ContextualTutorialStep_Medkit>(Env.contextualTutorial.GetActiveTutorial());
			Assert.True(Runner.RunUntil(() => protagonist.destructible.hp < protagonist.destructible.maxHP, 10f));

			GameObject.Find("MedkitButton").SendMessage("OnClick");
			Runner.Step();
			// One frame after the click, health is back to maximum, one medkit is spent and the
			// hint has ended.
			Assert.Equal(protagonist.destructible.maxHP, protagonist.destructible.hp);
			Assert.Equal(medkits - 1, State.Inventory.GetCountableItemCount(medkit));
			Assert.Null(Env.contextualTutorial.GetActiveTutorial());

			// The mission is then left through exit input, and Finish only returns to the menu.
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Exit, true);
			Finish();
		}

		[Fact]
		public void AFightWithABotIsWonWithoutTheBulletCameraAndGivesItsVictoryPoints()
		{
			var bot = Env.play.rules.GetCurrentWalledGardenBot();
			int vp = State.pvpWinPoints;
			Cmd_findOpponent.Response found = null;
			// The opponent search answers through a callback within five seconds, and the matchup
			// screen set up with that answer starts the fight.
			Env.play.FindOpponent(bot.id, CountableItem.Type.sc, 0, false, r => found = r);
			Assert.True(Runner.RunUntil(() => found != null, 5f));
			ScreensManager.Instance.SwitchTo<PVPMatchupScreen>(s => ((PVPMatchupScreen)s).Setup(found));
			Runner.Step();
			((PVPMatchupScreen)ScreensManager.Instance.GetCurrentScreen()).OnAttack();
			Assert.True(Runner.RunUntil(() => GameplayController.isGameplayActive, 30f));
			// The running mission must be marked as a walled-garden fight.
			Assert.True(PrototypeGame.Mission.IsWalledGarden);

			Fire(true);
			Assert.True(Runner.RunUntil(() => Controller.Objective.Result != ObjectiveResult.None, 60f));
			Assert.Equal(ObjectiveResult.AllEnemiesKilled, Controller.Objective.Result);
			// A bot win ends with a plain EndSequence instead of the bullet camera, returns to the
			// PvP landing screen, and adds the win reward's victory points.
			Assert.IsType<EndSequence>(Controller.FinalSequence);
			Assert.Equal(Strings.GetString("LID_VICTORY"), Finish<PVPLandingScreen>());
			Assert.Equal(vp + Reward(bot.reward_id_win).vp, State.pvpWinPoints);
		}

		[Fact]
		public void AGrenadeFromAUnitsPlateKillsItAndEndsTheGrenadeHint()
		{
			string grenade = CountableItem.id(CountableItem.Type.sticky_grenade);
			Env.play.BuyCountable(Env.play.reference.Get<StoreItemRef>("item_s_grenade_small_pack"), CountableItem.Type.hc, 3, false);
			Runner.Run(1f);
			int grenades = State.Inventory.GetCountableItemCount(grenade);
			Start("mission_1_03");
			var guard = GameplayController.CurrentRoom.UnitController.Units[0];
			Assert.IsType<ContextualTutorialStep_Grenade>(Env.contextualTutorial.GetActiveTutorial());

			// The grenade is thrown from the guard's unit plate, found by its object path; within
			// a second the guard is destroyed, one grenade is spent and the grenade hint has
			// ended.
			GameObject.Find("UnitPlate(Clone)/Actions/Buttons/FragGrenade").SendMessage("OnClick");
			Runner.Run(1f);
			Assert.True(guard == null);
			Assert.Equal(grenades - 1, State.Inventory.GetCountableItemCount(grenade));
			Assert.Null(Env.contextualTutorial.GetActiveTutorial());
			Finish();
		}
	}
}

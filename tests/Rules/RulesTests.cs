/*
 * Checks that client-side rules and the offline server stay in step. Load writes a chosen state to
 * the save, restarts Env.cgs and gives the same state to Play, so both sides start equal. After an
 * operation, AssertSavedAsClient encodes the client's state and the save, nulls every date in
 * both, and requires the two to be deep-equal. Operations maps each theory case to the Play calls
 * it makes, and each case must also change the client's state. Separate facts cover a bot duel
 * played through the UI, a timed upgrade finishing, and a VIP event reward.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Services;
using Tests.UI;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Tests.Rules
{
	/// <summary>
	/// Each operation of Play changes the client's state with PlayRules and sends its command; the
	/// offline server runs the same rule on its own copy and saves it. Once answered, the save must
	/// equal the client's state, times aside (each side reads its own clock).
	/// </summary>
	[Collection("Engine")]
	public class RulesTests : InMenu
	{
		private static Play Play { get { return Env.play; } }

		private static StoreItemRef Item(string id)
		{
			return Play.reference.Get<StoreItemRef>(id);
		}

		/// <summary>Client and server go on from the client's (or a new player's) state with the change made.</summary>
		private static void Load(Action<GameState> change, bool newPlayer = false)
		{
			// A second runs before the client's state is read, so work started in earlier frames
			// is not left half done when it is cloned.
			Runner.Run(1f);
			// A new player's state comes from the reference; otherwise a clone of the client's
			// state is used, so the change below does not touch the live state.
			GameState state = newPlayer ? GameStateFactory.CreateInitial(Play.reference) : Play.CloneState();
			change(state);
			// The save is written before Restart, so the restarted server loads exactly this
			// state.
			File.WriteAllText(CGSOffline.SavePath, JSONCodec.Encode(state, true));
			Env.cgs.Restart();
			// Play gets the same changed object that was encoded, so client and save start
			// identical.
			Play.AssignGameState(state);
		}

		private static JObject WithoutTimes(string json)
		{
			JObject state = JObject.Parse(json);
			// JObject.Parse turns ISO date strings into Date tokens by default, so this nulls
			// every timestamp. The tokens are collected into a list first and changed afterwards.
			state.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.Date).ToList().ForEach(v => v.Value = null);
			return state;
		}

		private static void AssertSavedAsClient()
		{
			// The second lets the server answer and write its save before the file is read.
			Runner.Run(1f);
			JObject client = WithoutTimes(JSONCodec.Encode(Play.rules.gameState, true));
			JObject saved = WithoutTimes(File.ReadAllText(CGSOffline.SavePath));
			// On failure, the message prints both JSON trees so the differing field can be found.
			Assert.True(JToken.DeepEquals(client, saved), "client " + client + "\nsaved " + saved);
		}

		/// <summary>Each test starts with a well-off new player.</summary>
		public RulesTests()
		{
			// A new player past the tutorial, with 5000 SC, 500 HC and 900 of the third currency,
			// so every purchase in Operations is affordable.
			Load(s =>
			{
				s.TutorialData.step = TutorialData.Step.Completed;
				s.Inventory.SoftCurrency = 5000;
				s.Inventory.HardCurrency = 500;
				s.Inventory.ThirdCurrency = 900;
			}, true);
		}

		/// <summary>
		/// Each case uses the item's listed price. The supply case reloads with 50 supplies before
		/// collecting, and the mystery box case invokes every drop's Value. The video reward case
		/// starts the ad plugin, shows an ad, then raises RewardsReceived with no reward items.
		/// </summary>
		private static readonly Dictionary<string, Action> Operations = new Dictionary<string, Action>
		{
			{ "armor", () => { Play.BuyArmor(Item("item_armor_light"), CountableItem.Type.sc, 300, false); Play.EquipItem("armor_light"); } },
			{ "weapon", () => Play.BuyWeapon(Item("item_assault_01"), CountableItem.Type.sc, 800, false) },
			{ "base unit set", () => Play.BuyBaseUnitSet(Item("item_unitset_elite"), CountableItem.Type.tc, 500, false) },
			{ "countable", () => Play.BuyCountable(Item("item_medkit_small_pack"), CountableItem.Type.sc, 150, false) },
			{ "item pack", () => Play.BuyItemPack((ItemPackRef)Item("pack_offer_sniper"), CountableItem.Type.hc, 20, false) },
			{ "shield", () => Play.BuyAndEquipShield(Item("item_shield_day"), CountableItem.Type.hc, 10, false) },
			{ "mystery box", () => Play.BuyAndOpenMysteryBox(Item("box_weapons"), CountableItem.Type.hc, 10, false, drops => drops.ForEach(d => d.Value())) },
			{ "weapon upgrade", () => Play.BuyWeaponUpgrade(Item("item_upgrade_sniper_01_scope"), CountableItem.Type.hc, 5, false, null) },
			{ "base upgrade", () => Play.BuyBaseUpgrade(Item("item_upgrade_base_vault_1"), CountableItem.Type.hc, 10, false, null) },
			{ "missions set", () => Play.UnlockRepeatableMissionsSet("item_missions_set_1", CountableItem.Type.sc, false) },
			{ "video reward", () => { AAds_Wrapper.Instance.AAdsInitWithUserId(); AAds_Wrapper.Instance.ShowCVAVideoAd("ad_colony_offer_fail_short_pvp_zone_id_1"); Zenmetor.Plugins.AAds.VideoAds.RewardsReceived(null, new Zenmetor.Plugins.AAds.RewardsReceivedEventArgs(true, new Zenmetor.Plugins.AAds.IReward[0])); } },
			{ "energy refill", () => Play.RefillEnergyForHC(true) },
			{ "energy item", () => { Play.BuyCountable(Item("item_energy_bar"), CountableItem.Type.hc, 4, false); Play.ConsumeEnergyItem(CountableItem.Type.one_energy_recharger); } },
			{ "supply", () => { Load(s => s.PlayerData.SupplyCount = 50); Play.CollectSupply(null); } },
			{ "settings", () => Play.SetGameSettings(new GameSettingsData { MusicEnabled = false, SensivityLevel = 2 }) },
			{ "rated", () => Play.OnRatedOrDeniedButtonPressed() },
			{ "nickname", () => Play.ChangeNickname("Hunter", null) },
			{ "achievement", () => Play.ProcessAchievement(AchievementRef.Type.GainLevel, "5") },
		};

		[Theory]
		[InlineData("armor")]
		[InlineData("weapon")]
		[InlineData("base unit set")]
		[InlineData("countable")]
		[InlineData("item pack")]
		[InlineData("shield")]
		[InlineData("mystery box")]
		[InlineData("weapon upgrade")]
		[InlineData("base upgrade")]
		[InlineData("missions set")]
		[InlineData("video reward")]
		[InlineData("energy refill")]
		[InlineData("energy item")]
		[InlineData("supply")]
		[InlineData("settings")]
		[InlineData("rated")]
		[InlineData("nickname")]
		[InlineData("achievement")]
		public void OperationIsSavedAsTheClientMadeIt(string operation)
		{
			// The state is encoded before the operation so that, dates aside, a case that changes
			// nothing fails even if both sides agree.
			string before = JSONCodec.Encode(Play.rules.gameState, true);

			Operations[operation]();

			AssertSavedAsClient();
			Assert.NotEqual(WithoutTimes(before).ToString(), WithoutTimes(JSONCodec.Encode(Play.rules.gameState, true)).ToString());
		}

		private static void ForfeitAndGoOn()
		{
			// Pause, exit, confirm and go on from the result dialog, with time run between the
			// steps so each dialog can appear; it then waits up to 20 seconds for a menu screen.
			GameObject.Find("PauseButton").SendMessage("OnPress", true);
			Runner.Run(1f);
			UnityEngine.Object.FindObjectOfType<PauseDialog>().ButtonExit.SendMessage("OnClick");
			Runner.Run(1f);
			((StandardDialog)ModalDialog.Top).OnYes();
			Runner.Run(3f);
			UnityEngine.Object.FindObjectOfType<ResultDialog>().OnNextTapped();
			Assert.True(Runner.RunUntil(() => ScreensManager.Exists() && ScreensManager.Instance.GetCurrentScreen() != null, 20f));
		}

		[Fact]
		public void DuelWithEveryBotBeatenIsSavedAsTheClientPlayedIt()
		{
			// Every walled-garden bot is marked completed, so the find below leads to a duel
			// outside the walled garden, as the later IsWalledGarden check confirms.
			Load(s => Play.reference.GetAll<PVPWalledGardenBotRef>().ForEach(b => s.PlayerData.CompletedMissions_02.Add(new CompletedMissionData(b.id))));
			Cmd_findOpponent.Response found = null;
			// TryToFindOpponent gives its callback the currency, price and conversion flag, which
			// are passed on to FindOpponent; the response is kept for the matchup screen.
			Play.TryToFindOpponent((currency, price, conversion) => Play.FindOpponent("", currency, price, conversion, r => found = r), null);
			Runner.Run(1f);
			ScreensManager.Instance.SwitchTo<PVPMatchupScreen>(s => ((PVPMatchupScreen)s).Setup(found));
			((PVPMatchupScreen)ScreensManager.Instance.GetCurrentScreen()).OnAttack();
			Runner.Run(5f);
			Assert.False(PrototypeGame.Mission.IsWalledGarden);
			// The states are compared both during the duel and after the forfeit.
			AssertSavedAsClient();

			ForfeitAndGoOn();

			// The client keeps the opponent to brag to after the duel.
			Assert.Equal(found.duelData.opponentId, Play.rules.gameState.BragData.opponentId);
			AssertSavedAsClient();
		}

		[Fact]
		public void TimedUpgradeIsGrantedOnBothSidesWhenItsTimerEnds()
		{
			Play.BuyWeaponUpgrade(Item("item_upgrade_sniper_01_scope"), CountableItem.Type.sc, 200, false, null);
			AssertSavedAsClient();
			// The SC upgrade is bought on a timer, so right after buying it is not yet owned.
			Assert.False(Play.rules.IsUpgradePurchaised("upgrade_sniper_01_scope"));

			// Every watchdog timer is set to have expired a second ago, on both sides at once
			// through Load.
			Load(s => s.WatchdogItems.ForEach(w => w.ExpirationTime = DateTime.UtcNow.AddSeconds(-1)));
			Runner.Step();
			// The server finishes its timers on the next command.
			Play.SyncLeaderboards(null);

			Assert.True(Play.rules.IsUpgradePurchaised("upgrade_sniper_01_scope"));
			AssertSavedAsClient();
		}

		[Fact]
		public void HardCurrencySpentInAVIPEventIsRewardedOnBothSides()
		{
			Load(s =>
			{
				s.PlayerData.CurrentVIPEventId = "vip_event_chapter_1";
				// A watchdog item expiring in an hour keeps the chapter's VIP event running during
				// the purchase.
				s.WatchdogItems.Add(new WatchdogItem { Id = "vip_event_chapter_1", ExpirationTime = DateTime.UtcNow.AddHours(1) });
			});
			// Expected SC is the current balance plus vip_reward_1's own sc value, read from the
			// reference rather than hard-coded.
			int sc = Play.rules.SoftCurrency + Play.reference.Get<VIPEventRewardRef>("vip_reward_1").sc;

			// vip_reward_1 is earned once 10 HC are spent.
			Play.BuyAndEquipShield(Item("item_shield_day"), CountableItem.Type.hc, 10, false);
			Runner.Run(1f);

			Assert.Equal(sc, Play.rules.SoftCurrency);
			Assert.Equal(new[] { "vip_reward_1" }, Play.rules.gameState.PlayerData.GivenVIPEventRewards);
			AssertSavedAsClient();
		}
	}
}

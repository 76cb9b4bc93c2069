/*
 * Drives the offline game server directly, without the client's rules. Each test sends commands to
 * a fresh CGSOffline and waits for each answer with ModelFixture.Answer. It then reads the state
 * written to disk with ModelFixture.Saved. The constructor installs the server as Env.cgs and
 * keeps the state that startSession answered. Every balance check is made against that state, so
 * the tests hold whatever a new player starts with.
 */
using Services;
using Tests.Start;
using Xunit;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Model
{
	/// <summary>
	/// Tests in the same xUnit collection never run in parallel, which matters here because each
	/// constructor assigns Env.cgs and the tests read back the save.
	/// </summary>
	[Collection("Engine")]
	public class OfflineServerTests : Game
	{
		private readonly CGSOffline _cgs;
		/// <summary>
		/// State answered by startSession before any test command; currency, energy and item checks
		/// are measured as differences from it.
		/// </summary>
		private readonly GameState _start;

		public OfflineServerTests()
		{
			ModelFixture.StartUp();
			_cgs = new CGSOffline();
			Env.cgs = _cgs;
			// Answer hands the command a callback and returns the response that callback received,
			// so the state can be read right after the call.
			_start = ModelFixture.Answer<Cmd_startSession.Response>(cb => _cgs.SendCmd_startSession(new Cmd_startSession.Request.Parameters(), cb)).data;
		}

		/// <summary>
		/// The amount sent must match the item's listed price: 300 SC is accepted elsewhere in this
		/// class, while an amount of 1 is refused.
		/// </summary>
		private Cmd_buyArmor.Response BuyArmor(CountableItem.Type currency, int price, bool withConversion)
		{
			return ModelFixture.Answer<Cmd_buyArmor.Response>(cb => _cgs.SendCmd_buyArmor(new Cmd_buyArmor.Request.Parameters
			{
				itemId = "item_armor_light", currencyType = currency, currencyAmount = price, withConversion = withConversion
			}, cb));
		}

		[Fact]
		public void PurchaseTakesThePriceGrantsTheItemAndIsSaved()
		{
			BuyArmor(CountableItem.Type.sc, 300, false);

			// Saved reads what the server wrote, so these checks prove the purchase was persisted
			// and not only answered.
			GameState saved = ModelFixture.Saved();
			Assert.Equal(_start.Inventory.SoftCurrency - 300, saved.Inventory.SoftCurrency);
			Assert.NotNull(saved.Inventory.GetArmor("armor_light"));
		}

		[Fact]
		public void PurchaseTheRulesRefuseChangesNothing()
		{
			// Level 1 player: the SC price of this weapon is locked until level 3.
			ModelFixture.Answer<Cmd_buyWeapon.Response>(cb => _cgs.SendCmd_buyWeapon(new Cmd_buyWeapon.Request.Parameters
			{
				itemId = "item_sniper_02", currencyType = CountableItem.Type.sc, currencyAmount = 3000
			}, cb));
			// A price other than the listed one.
			BuyArmor(CountableItem.Type.sc, 1, false);

			GameState saved = ModelFixture.Saved();
			Assert.Equal(_start.Inventory.SoftCurrency, saved.Inventory.SoftCurrency);
			// The store item item_sniper_02 is checked as weapon_sniper_02 in the inventory; store
			// and inventory ids differ.
			Assert.False(saved.Inventory.HasWeapon("weapon_sniper_02"));
			Assert.Null(saved.Inventory.GetArmor("armor_light"));
		}

		[Fact]
		public void MissingCurrencyIsPaidInHardCurrencyWhenConversionIsAllowed()
		{
			// A cheat clears the currency after adding, so the two go in separate commands.
			ModelFixture.Answer<Cmd_cheat.Response>(cb => _cgs.SendCmd_cheat(new Cmd_cheat.Request.Parameters { cheat = new Cheat { clearCurrency = true } }, cb));
			// After the clear, the player has 250 SC and 20 HC, which leaves the 300 SC armor 50
			// SC short.
			ModelFixture.Answer<Cmd_cheat.Response>(cb => _cgs.SendCmd_cheat(new Cmd_cheat.Request.Parameters { cheat = new Cheat { addSC = 250, addHC = 20 } }, cb));

			BuyArmor(CountableItem.Type.sc, 300, true);

			// 50 SC missing: 1 HC on the 0..100 SC segment (1 HC per 100 SC, rounded up).
			GameState saved = ModelFixture.Saved();
			// With conversion allowed, all 250 SC are spent and the 50 SC shortfall costs 1 HC, so
			// the balances become 0 SC and 20 - 1 = 19 HC.
			Assert.Equal(0, saved.Inventory.SoftCurrency);
			Assert.Equal(19, saved.Inventory.HardCurrency);
			Assert.NotNull(saved.Inventory.GetArmor("armor_light"));
		}

		[Fact]
		public void StartSessionAfterARestartAnswersTheSavedState()
		{
			BuyArmor(CountableItem.Type.sc, 300, false);

			// A second CGSOffline shares nothing in memory with the first, so the state it answers
			// can only come from the save the first one wrote.
			CGSOffline restarted = new CGSOffline();
			GameState state = ModelFixture.Answer<Cmd_startSession.Response>(cb => restarted.SendCmd_startSession(new Cmd_startSession.Request.Parameters(), cb)).data;

			Assert.Equal(_start.Inventory.SoftCurrency - 300, state.Inventory.SoftCurrency);
			Assert.NotNull(state.Inventory.GetArmor("armor_light"));
		}

		[Fact]
		public void HardCurrencySpentInAVIPEventEarnsItsRewardOnceVerified()
		{
			ModelFixture.Answer<Cmd_startMission.Response>(cb => _cgs.SendCmd_startMission(new Cmd_startMission.Request.Parameters { missionID = "mission_1_03" }, cb));
			ModelFixture.Answer<Cmd_finishMission.Response>(cb => _cgs.SendCmd_finishMission(new Cmd_finishMission.Request.Parameters { result = new MissionResult { win = true } }, cb));
			// SC is read after the mission is won, so the mission's own payout stays out of the
			// +500 checked later.
			int sc = ModelFixture.Saved().Inventory.SoftCurrency;

			// vip_reward_1 needs 10 HC spent during the event.
			ModelFixture.Answer<Cmd_buyAndEquipShield.Response>(cb => _cgs.SendCmd_buyAndEquipShield(new Cmd_buyAndEquipShield.Request.Parameters
			{
				itemId = "item_shield_day", currencyType = CountableItem.Type.hc, currencyAmount = 10
			}, cb));
			Assert.Equal(new[] { "vip_reward_1" }, ModelFixture.Saved().PlayerData.PendingVIPEventRewards);

			// vip_reward_3 is asked for but was never pending, so only vip_reward_1 comes back as
			// verified.
			var verified = ModelFixture.Answer<Cmd_verifyVIPEventReward.Response>(cb => _cgs.SendCmd_verifyVIPEventReward(new Cmd_verifyVIPEventReward.Request.Parameters
			{
				rewardIds = new System.Collections.Generic.List<string> { "vip_reward_1", "vip_reward_3" }
			}, cb));

			Assert.Equal(new[] { "vip_reward_1" }, verified.verifiedRewardIds);
			GameState saved = ModelFixture.Saved();
			// Verifying pays 500 SC and empties the pending list, so a reward cannot be verified
			// twice.
			Assert.Equal(sc + 500, saved.Inventory.SoftCurrency);
			Assert.Empty(saved.PlayerData.PendingVIPEventRewards);
		}

		[Fact]
		public void DuelWithARandomBotPaysTheFindPriceAndTheDuelReward()
		{
			ModelFixture.Answer<Cmd_setTutorialStep.Response>(cb => _cgs.SendCmd_setTutorialStep(new Cmd_setTutorialStep.Request.Parameters { step = TutorialData.Step.Completed }, cb));
			Cmd_findOpponent.Response found = null;
			// Level 1 find prices are 0, then 10 SC: each find in a row costs more.
			for (int i = 0; i < 2; i++)
			{
				// Two finds run in a row, costing 0 and then 10 SC, so the balance ends 10 SC
				// lower. Only the second find's opponent is fought.
				found = ModelFixture.Answer<Cmd_findOpponent.Response>(cb => _cgs.SendCmd_findOpponent(new Cmd_findOpponent.Request.Parameters { opponentID = "" }, cb));
			}
			ModelFixture.Answer<Cmd_startDuel.Response>(cb => _cgs.SendCmd_startDuel(new Cmd_startDuel.Request.Parameters { opponentID = found.duelData.opponentId }, cb));
			var finished = ModelFixture.Answer<Cmd_finishDuel.Response>(cb => _cgs.SendCmd_finishDuel(new Cmd_finishDuel.Request.Parameters { result = new MissionResult { win = true } }, cb));

			GameState saved = ModelFixture.Saved();
			Assert.Equal(_start.Inventory.SoftCurrency - 10, saved.Inventory.SoftCurrency);
			// The duel itself costs one energy bar.
			Assert.Equal(_start.PlayerData.EnergyBars - 1, saved.PlayerData.EnergyBars);
			// The third currency grows by the win reward that the find announced in advance, and
			// the finishDuel reward reports that same amount.
			Assert.Equal(_start.Inventory.ThirdCurrency + found.duelData.resultSelf.tcVaultRewardWin, saved.Inventory.ThirdCurrency);
			Assert.Equal(finished.reward.ThirdCurrencyVault, found.duelData.resultSelf.tcVaultRewardWin);
			// Finishing clears the active duel from the save.
			Assert.Null(saved.ActiveDuelData);
		}
	}
}

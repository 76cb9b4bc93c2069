using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Services
{
	/// <summary>
	/// The offline build's game server: runs each command with PlayRules on its own copy of the
	/// game state, saves that state in the data folder and answers on a later frame. Commands the
	/// rules refuse leave the state as it was.
	/// </summary>
	public class CGSOffline : CGS, IPlayRulesCallbackReceiver
	{
		public const string SaveFileName = "GameState.json";
		private const string BuildTag = "offline";

		protected PlayRules _rules;
		private readonly List<ActionSequence> _answers = new List<ActionSequence>();
		private readonly System.Random _random = new System.Random();
		/// <summary>Analytics never started, so they send nothing.</summary>
		private static readonly Kontagent Silent = new Kontagent();

		public static string SavePath
		{
			get { return Path.Combine(Application.persistentDataPath, SaveFileName); }
		}

		/// <summary>
		/// Drops the unsent answers; the next command reads the saved state again.
		/// </summary>
		public override void Restart()
		{
			base.Restart();
			foreach (ActionSequence answer in _answers)
			{
				answer.Terminate();
			}
			_answers.Clear();
			_rules = null;
		}

		protected override void Execute(Cmd cmd)
		{
			string response = Answer(cmd);
			ActionSequence answer = null;
			answer = new ActionSequence(
				new ActionWait1Frame(),
				new ActionCall(() =>
				{
					_answers.Remove(answer);
					cmd.RespondJson(response);
				}));
			_answers.Add(answer);
			answer.Start();
		}

		/// <summary>
		/// Runs the command with the rules on the saved state, saves the state and gives the
		/// response as JSON.
		/// </summary>
		public string Answer(Cmd cmd)
		{
			DateTime now = Env.serverTime.UtcNow;
			if (_rules == null || cmd is Cmd_startSession)
			{
				Load();
			}
			// The game's clock, which starts again from the device's after a restart, never turns
			// the saved time back; the session's answer sets the game's clock to it.
			if (now < _rules.gameState.lastRequestTime)
			{
				now = _rules.gameState.lastRequestTime;
			}
			// The game reports each event from its own rules; the back end's copy reports nothing.
			Kontagent analytics = Env.kontagent;
			Env.kontagent = Silent;
			string response;
			try
			{
				_rules.SetLastRequestTime(now);
				// Energy regained, supply accrued and timers run out since the last command count first.
				_rules.GetEnergyParamsByTime(now);
				_rules.GetAvailableSupply(now);
				_rules.gameState.WatchdogItems.FindAll(item => item.ExpirationTime <= now).ForEach(_rules.FinishWatchdogForItem);
				response = JSONCodec.Encode(Run(cmd, now), false);
			}
			finally
			{
				Env.kontagent = analytics;
			}
			File.WriteAllText(SavePath, JSONCodec.Encode(_rules.gameState, true));
			return response;
		}

		private void Load()
		{
			Reference reference = Env.play.reference;
			GameState state = File.Exists(SavePath)
				? JSONCodec.Decode<GameState>(File.ReadAllText(SavePath))
				: GameStateFactory.CreateInitial(reference);
			_rules = new PlayRules(reference, GameStateVersioning.ConvertToNewest(state, reference), this);
		}

		protected virtual object Run(Cmd cmd, DateTime now)
		{
			IReference reference = _rules.reference;
			switch (cmd)
			{
				case Cmd_startSession c:
					return new Cmd_startSession.Response { data = _rules.gameState, buildTag = BuildTag, serverTime = now, activeLeaderboards = SyncLeaderboards(now), lastLeaderboardSync = now };
				case Cmd_load c:
					return new Cmd_load.Response { data = _rules.gameState, serverTime = now, activeLeaderboards = SyncLeaderboards(now), lastLeaderboardSync = now };
				case Cmd_startMission c:
					_rules.StartMission(c.parameters.missionID, now);
					return new Cmd_startMission.Response();
				case Cmd_finishMission c:
					ConsumeItems(c.parameters.result);
					_rules.FinishMission(c.parameters.result.win, c.parameters.isOfferVideoAvailaible, now);
					_rules.SetArmorSufferedDamageAfterMission(c.parameters.result.armorSufferedDamage);
					return new Cmd_finishMission.Response { serverTime = now, win = c.parameters.result.win };
				case Cmd_findOpponent c:
					return FindOpponent(c.parameters);
				case Cmd_findWGOpponent c:
					PayFindPrice(true);
					return new Cmd_findWGOpponent.Response();
				case Cmd_startDuel c:
					_rules.StartDuel(c.parameters.revengedMailID, now);
					return new Cmd_startDuel.Response();
				case Cmd_finishDuel c:
					return FinishDuel(c.parameters, now);
				case Cmd_verifyVIPEventReward c:
					List<string> pending = _rules.gameState.PlayerData.PendingVIPEventRewards;
					List<string> verified = c.parameters.rewardIds.FindAll(id => pending.Contains(id));
					foreach (string id in verified)
					{
						pending.Remove(id);
						_rules.GiveVIPEventReward(id);
					}
					return new Cmd_verifyVIPEventReward.Response { verifiedRewardIds = verified };
				case Cmd_buyArmor c:
					Buy(c.parameters, now, item => _rules.AddBoughtArmor(item));
					return new Cmd_buyArmor.Response();
				case Cmd_buyWeapon c:
					Buy(c.parameters, now, item => _rules.AddBoughtWeapon(item));
					return new Cmd_buyWeapon.Response();
				case Cmd_buyBaseUnitSet c:
					Buy(c.parameters, now, item => _rules.AddBoughtBaseUnitSet(item));
					return new Cmd_buyBaseUnitSet.Response();
				case Cmd_buyCountable c:
					Buy(c.parameters, now, item => _rules.AddBoughtCountable(item));
					return new Cmd_buyCountable.Response();
				case Cmd_buyWeaponUpgrade c:
					Buy(c.parameters, now, item => _rules.BuyWeaponUpgrade(item, c.parameters.currencyType, now));
					return new Cmd_buyWeaponUpgrade.Response();
				case Cmd_buyBaseUpgrade c:
					Buy(c.parameters, now, item => _rules.BuyBaseUpgrade(item, c.parameters.currencyType, now));
					return new Cmd_buyBaseUpgrade.Response();
				case Cmd_buyItemPack c:
					Buy(c.parameters, now, item => _rules.AddBoughtItemPack((ItemPackRef)item));
					return new Cmd_buyItemPack.Response();
				case Cmd_buyAndEquipShield c:
					Buy(c.parameters, now, item => _rules.EquipShield(item, now));
					return new Cmd_buyAndEquipShield.Response();
				case Cmd_buyAndOpenMysteryBox c:
					var box = new Cmd_buyAndOpenMysteryBox.Response();
					Buy(c.parameters, now, item =>
					{
						string drop = Drop((MysteryBoxRef)item);
						_rules.GiveRewardForMysteryBox(drop);
						box.droppedItems.Add(drop);
					});
					return box;
				case Cmd_equipItem c:
					Do(_rules.CanItemBeEquipped(c.parameters.itemId), c, () => _rules.EquipItem(c.parameters.itemId));
					return new Cmd_equipItem.Response();
				case Cmd_collectSupply c:
					int supply = _rules.GetCollectableSupplyCount(now);
					_rules.CollectSupply(supply);
					return new Cmd_collectSupply.Response { supplyCount = supply, lastTimeOfCollectSupply = _rules.gameState.PlayerData.LastTimeOfCollectSupply };
				case Cmd_sendDefenseBragMail c:
					// Offline opponents are bots, so the brag has no one to reach.
					_rules.ResetBragData();
					return new Cmd_sendDefenseBragMail.Response();
				case Cmd_refillEnergyForHC c:
					Do(_rules.CanRefillEnergy(c.parameters.full), c, () => _rules.RefillEnergyForHC(c.parameters.full));
					return new Cmd_refillEnergyForHC.Response();
				case Cmd_unlockRepeatableMissionsSet c:
					var unlock = c.parameters;
					Buy(new BuyParameters { itemId = unlock.id, currencyType = unlock.currencyType, currencyAmount = unlock.price, withConversion = unlock.withConversion }, now,
						item => _rules.UnlockRepeatableMissionsSet(item.Get_item_id()));
					return new Cmd_unlockRepeatableMissionsSet.Response();
				case Cmd_consumeEnergyItem c:
					Do(_rules.CanConsumeItem(c.parameters.type), c, () => _rules.ConsumeEnergyItem(c.parameters.type));
					return new Cmd_consumeEnergyItem.Response();
				case Cmd_leaderboardsSync c:
					return new Cmd_leaderboardsSync.Response { activeLeaderboards = SyncLeaderboards(now), lastLeaderboardSync = now };
				case Cmd_processAchievement c:
					_rules.ProcessAchievement(c.parameters.type, c.parameters.data);
					return new Cmd_processAchievement.Response();
				case Cmd_resetAchievements c:
					_rules.ResetAchievements();
					return new Cmd_resetAchievements.Response();
				case Cmd_ratedOrDeniedButtonPressed c:
					_rules.OnRatedOrDeniedButtonPressed();
					return new Cmd_ratedOrDeniedButtonPressed.Response();
				case Cmd_setGameSettings c:
					_rules.SetGameSettings(c.parameters.musicEnabled, c.parameters.soundsEnabled, c.parameters.sensivityLevel, c.parameters.notificationsEnabled);
					return new Cmd_setGameSettings.Response();
				case Cmd_changeNickname c:
					string nickname = Encoding.UTF8.GetString(Convert.FromBase64String(c.parameters.nickname));
					bool valid = !string.IsNullOrWhiteSpace(nickname);
					Do(valid, c, () => _rules.ChangeNickname(nickname));
					return new Cmd_changeNickname.Response { result = valid ? Cmd_changeNickname.Response.Result.Ok : Cmd_changeNickname.Response.Result.Invalid };
				case Cmd_checkPartnerCurrency c:
					// Offer walls have no fill offline, so there is no currency to mail.
					return new Cmd_checkPartnerCurrency.Response { serverTime = now };
				case Cmd_validateIAP c:
					IAPRef iap = reference.GetAll<IAPRef>().Find(i => i.Get_product_id() == c.parameters.productId);
					bool paid = iap != null && !string.IsNullOrEmpty(c.parameters.ticket);
					Do(paid, c, () => _rules.PurchaseIAP(iap));
					return new Cmd_validateIAP.Response { shouldFinalize = paid };
				case Cmd_markMailMessagesAsRead c:
					foreach (string id in c.parameters.idContainer.ids)
					{
						zenmetor.Telbeto.Telbeto.Instance.MarkMailAsRead(id, r => GlobalLogger.Info("CGSOffline: mail {0} read", id), 0f);
					}
					return new Cmd_markMailMessagesAsRead.Response();
				case Cmd_cheat c:
					_rules.Cheat(c.parameters.cheat, now);
					return new Cmd_cheat.Response();
				case Cmd_setTutorialStep c:
					_rules.SetTutorialStep(c.parameters.step);
					return new Cmd_setTutorialStep.Response();
			}
			throw new NotSupportedException("Unknown command " + cmd.name);
		}

		/// <summary>
		/// Takes the price the client paid once the rules accept the purchase, then grants it.
		/// </summary>
		private void Buy(BuyParameters parameters, DateTime now, Action<StoreItemRef> grant)
		{
			bool allowed = _rules.CanBeBought(parameters.itemId, parameters.currencyType, parameters.currencyAmount, parameters.withConversion, now);
			Do(allowed, parameters.itemId, () =>
			{
				StoreItemRef item = _rules.reference.Get<StoreItemRef>(parameters.itemId);
				_rules.ConsumeCurrency(item, parameters.currencyType, parameters.currencyAmount, parameters.withConversion);
				grant(item);
			});
		}

		private static void Do(bool allowed, object what, Action change)
		{
			if (allowed)
			{
				change();
			}
			else
			{
				GlobalLogger.Error("CGSOffline: refused {0}", what is Cmd ? ((Cmd)what).name : what);
			}
		}

		/// <summary>
		/// Offline every base fought is a walled-garden bot's. An empty id finds, for the find price,
		/// the current walled-garden bot, or once all are beaten one at random, named as the game
		/// names it; an attacker of the offline inbox holds the base such a find gives, under their
		/// own name.
		/// </summary>
		private Cmd_findOpponent.Response FindOpponent(Cmd_findOpponent.Request.Parameters parameters)
		{
			var response = new Cmd_findOpponent.Response();
			List<PVPWalledGardenBotRef> bots = _rules.reference.GetAll<PVPWalledGardenBotRef>();
			bool random = string.IsNullOrEmpty(parameters.opponentID);
			zenmetor.Telbeto.PlayerInfo attacker = random ? null : FindAttacker(parameters.opponentID);
			PVPWalledGardenBotRef bot = random || attacker != null ? (_rules.GetCurrentWalledGardenBot() ?? bots[_random.Next(bots.Count)]) : bots.Find(b => b.id == parameters.opponentID);
			if (bot == null || (random && !PayFindPrice(parameters.withConversion)))
			{
				return response;
			}
			response.opponentStats = _rules.CreateWalledGardenOpponent(bot);
			response.opponentStats.name = attacker != null ? attacker.nickName : Env.play.GetPVPWalledGardenBotName(bot);
			response.duelData = _rules.CreateWalledGardenDuelData(bot);
			response.duelData.opponentId = attacker != null ? attacker.playerId : bot.id;
			_rules.StoreDuelData(response.duelData);
			return response;
		}

		private bool PayFindPrice(bool allowConversion)
		{
			CountableItem.Type currency = _rules.GetPvpFindCurrency();
			int price = _rules.GetPvpFindPrice();
			bool withConversion = allowConversion && !_rules.HasEnoughCurrency(currency, price);
			bool canPay = withConversion ? _rules.HasEnoughCurrencyWithConversion(currency, price) : _rules.HasEnoughCurrency(currency, price);
			Do(canPay, "pvp find price", () =>
			{
				_rules.ConsumeCurrency(null, currency, price, withConversion);
				_rules.ProcessFindingOpponent();
			});
			return canPay;
		}

		/// <summary>
		/// The duel pays what its duel data promised, and the reward experience and event points of
		/// the bot whose base was fought; its Attack mail lands in the offline inbox.
		/// </summary>
		private Cmd_finishDuel.Response FinishDuel(Cmd_finishDuel.Request.Parameters parameters, DateTime now)
		{
			DuelData duel = _rules.gameState.ActiveDuelData;
			bool win = parameters.result.win;
			PVPWalledGardenBotRef bot = _rules.reference.Find<PVPWalledGardenBotRef>(duel.opponentId)
				?? _rules.reference.GetAll<PVPWalledGardenBotRef>().Find(b => b.room_set_id == duel.opponentRoomSetId);
			RewardRef botReward = _rules.reference.Get<RewardRef>(win ? bot.reward_id_win : bot.reward_id_lose);
			RewardData reward = new RewardData
			{
				Win = win,
				VictoryPoints = win ? duel.resultSelf.victoryPointsOnWin : duel.resultSelf.victoryPointsOnLose,
				ThirdCurrencyVault = win ? duel.resultSelf.tcVaultRewardWin : 0,
				AP = botReward.ap,
				Experience = botReward.xp
			};
			ConsumeItems(parameters.result);
			zenmetor.Telbeto.PlayerInfo attacker = FindAttacker(duel.opponentId);
			string mailId = ReceiveAttackMessage(attacker != null ? attacker.nickName : Env.play.GetPVPWalledGardenBotName(bot), reward);
			// The client keeps the opponent and the mail id to brag to.
			_rules.SetBragData(duel.opponentId, mailId);
			_rules.FinishDuel(reward, parameters.isOfferVideoAvailaible, now);
			_rules.SetArmorSufferedDamageAfterMission(parameters.result.armorSufferedDamage);
			return new Cmd_finishDuel.Response { serverTime = now, reward = reward, mailId = mailId };
		}

		/// <summary>
		/// The sender of a Defense mail in the player's inbox (the offline one), or null.
		/// </summary>
		protected virtual zenmetor.Telbeto.PlayerInfo FindAttacker(string playerId)
		{
			return ((MailOffline)Env.mail).FindAttacker(playerId);
		}

		/// <summary>
		/// Lands a duel the player fought in their inbox (the offline one) as the opponent's Attack
		/// mail; answers the mail's id.
		/// </summary>
		protected virtual string ReceiveAttackMessage(string nickname, RewardData reward)
		{
			return ((MailOffline)Env.mail).ReceiveAttackMessage(nickname, reward);
		}

		/// <summary>
		/// A weighted draw among the box's items.
		/// </summary>
		private string Drop(MysteryBoxRef box)
		{
			int total = 0;
			box.items.ForEach(i => total += i.weight);
			int roll = _random.Next(total);
			foreach (MysteryBoxRef.Item item in box.items)
			{
				roll -= item.weight;
				if (roll < 0)
				{
					return item.storeItemId;
				}
			}
			return box.items[box.items.Count - 1].storeItemId;
		}

		private void ConsumeItems(MissionResult result)
		{
			foreach (string id in result.consumedItems)
			{
				Do(_rules.gameState.Inventory.GetCountableItemCount(id) > 0, id, () => _rules.gameState.Inventory.ConsumeItem(id));
			}
		}

		/// <summary>
		/// Offline there are no leaderboards, so no PvP event runs.
		/// </summary>
		protected virtual List<LeaderboardInfo> SyncLeaderboards(DateTime now)
		{
			List<LeaderboardInfo> boards = new List<LeaderboardInfo>();
			_rules.UpdateLeaderboardsParams(boards, now);
			return boards;
		}

		#region IPlayRulesCallbackReceiver: the server has no listeners, it only logs the changes
		void IPlayRulesCallbackReceiver.OnAddCountable(string itemId)
		{
			GlobalLogger.Info("CGSOffline: added {0}", itemId);
		}

		void IPlayRulesCallbackReceiver.OnAddWeapon(string itemId)
		{
			GlobalLogger.Info("CGSOffline: added weapon {0}", itemId);
		}

		void IPlayRulesCallbackReceiver.OnEquipItem(string itemId)
		{
			GlobalLogger.Info("CGSOffline: equipped {0}", itemId);
		}

		void IPlayRulesCallbackReceiver.OnCurrencyAmountChanged(CountableItem.Type currency, int newAmount)
		{
			GlobalLogger.Info("CGSOffline: {0} is now {1}", currency, newAmount);
		}

		void IPlayRulesCallbackReceiver.OnAddWatchdogItem(string itemId)
		{
			GlobalLogger.Info("CGSOffline: timer {0} started", itemId);
		}
		#endregion
	}
}

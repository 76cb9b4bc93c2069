/*
 * Sends typed commands to the game server and hands each answer back to the command that asked for
 * it. Every SendCmd_x method builds a new command object and passes it to Send. Send attaches the
 * parameters and the caller's callback, raises CommandSent, records the command through
 * Env.sessionWriter, and then calls Execute. Execute encodes the command as JSON, sends it through
 * TelbeTo, and queues the returned message handle in _pending. Answers reach callers only when
 * Update runs: it polls the queue, drops finished entries, logs failures and passes successful
 * responses to the command's RespondJson. Restart forgets everything still queued.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;
using zenmetor.Telbeto;

namespace Services
{
	/// <summary>
	/// Client of the game server: each SendCmd_x sends command x as JSON through TelbeTo and
	/// calls back with the server's response.
	/// </summary>
	public class CGS : Service
	{
		/// <summary>
		/// Each entry pairs a sent command with the message handle from SendCGSMessage, in send
		/// order. An entry stays here until Update sees its handle is done, or until Restart clears
		/// the list.
		/// </summary>
		private readonly List<KeyValuePair<Cmd, CustomGameServerMessageMessage>> _pending = new List<KeyValuePair<Cmd, CustomGameServerMessageMessage>>();
		/// <summary>
		/// Holds the most recently sent partner-currency check while it is unanswered, and null
		/// otherwise. It is cleared by that command's own OnResponse handler and by Restart.
		/// </summary>
		private Cmd_checkPartnerCurrency _pendingPartnerCurrencyCheck;

		/// <summary>Raised with each command as it is sent, before it can be answered.</summary>
		public event Action<Cmd> CommandSent;

		#region commands
		/// <summary>
		/// Every call creates a new command instance. Two calls therefore send two separate
		/// requests, each with its own callback.
		/// </summary>
		public Cmd_startSession SendCmd_startSession(Cmd_startSession.Request.Parameters parameters, Action<Cmd_startSession.Response> onResponse)
		{
			return Send(new Cmd_startSession(), parameters, onResponse);
		}

		public Cmd_load SendCmd_load(Cmd_load.Request.Parameters parameters, Action<Cmd_load.Response> onResponse)
		{
			return Send(new Cmd_load(), parameters, onResponse);
		}

		public Cmd_startMission SendCmd_startMission(Cmd_startMission.Request.Parameters parameters, Action<Cmd_startMission.Response> onResponse)
		{
			return Send(new Cmd_startMission(), parameters, onResponse);
		}

		public Cmd_finishMission SendCmd_finishMission(Cmd_finishMission.Request.Parameters parameters, Action<Cmd_finishMission.Response> onResponse)
		{
			return Send(new Cmd_finishMission(), parameters, onResponse);
		}

		public Cmd_findOpponent SendCmd_findOpponent(Cmd_findOpponent.Request.Parameters parameters, Action<Cmd_findOpponent.Response> onResponse)
		{
			return Send(new Cmd_findOpponent(), parameters, onResponse);
		}

		/// <summary>
		/// The request goes out with empty parameters. The typed response is discarded, and the
		/// caller's parameterless callback is wrapped so that it fires when any answer arrives.
		/// </summary>
		public Cmd_findWGOpponent SendCmd_findWGOpponent(Action onResponse)
		{
			return Send(new Cmd_findWGOpponent(), new Cmd_findWGOpponent.Request.Parameters(), (Cmd_findWGOpponent.Response r) => LangUtils.InvokeEvent(onResponse));
		}

		public Cmd_startDuel SendCmd_startDuel(Cmd_startDuel.Request.Parameters parameters, Action<Cmd_startDuel.Response> onResponse)
		{
			return Send(new Cmd_startDuel(), parameters, onResponse);
		}

		public Cmd_finishDuel SendCmd_finishDuel(Cmd_finishDuel.Request.Parameters parameters, Action<Cmd_finishDuel.Response> onResponse)
		{
			return Send(new Cmd_finishDuel(), parameters, onResponse);
		}

		public Cmd_verifyVIPEventReward SendCmd_verifyVIPEventReward(Cmd_verifyVIPEventReward.Request.Parameters parameters, Action<Cmd_verifyVIPEventReward.Response> onResponse)
		{
			return Send(new Cmd_verifyVIPEventReward(), parameters, onResponse);
		}

		public Cmd_buyArmor SendCmd_buyArmor(Cmd_buyArmor.Request.Parameters parameters, Action<Cmd_buyArmor.Response> onResponse)
		{
			return Send(new Cmd_buyArmor(), parameters, onResponse);
		}

		public Cmd_buyWeapon SendCmd_buyWeapon(Cmd_buyWeapon.Request.Parameters parameters, Action<Cmd_buyWeapon.Response> onResponse)
		{
			return Send(new Cmd_buyWeapon(), parameters, onResponse);
		}

		public Cmd_buyBaseUnitSet SendCmd_buyBaseUnitSet(Cmd_buyBaseUnitSet.Request.Parameters parameters, Action<Cmd_buyBaseUnitSet.Response> onResponse)
		{
			return Send(new Cmd_buyBaseUnitSet(), parameters, onResponse);
		}

		public Cmd_buyCountable SendCmd_buyCountable(Cmd_buyCountable.Request.Parameters parameters, Action<Cmd_buyCountable.Response> onResponse)
		{
			return Send(new Cmd_buyCountable(), parameters, onResponse);
		}

		public Cmd_buyWeaponUpgrade SendCmd_buyWeaponUpgrade(Cmd_buyWeaponUpgrade.Request.Parameters parameters, Action<Cmd_buyWeaponUpgrade.Response> onResponse)
		{
			return Send(new Cmd_buyWeaponUpgrade(), parameters, onResponse);
		}

		public Cmd_buyBaseUpgrade SendCmd_buyBaseUpgrade(Cmd_buyBaseUpgrade.Request.Parameters parameters, Action<Cmd_buyBaseUpgrade.Response> onResponse)
		{
			return Send(new Cmd_buyBaseUpgrade(), parameters, onResponse);
		}

		public Cmd_buyItemPack SendCmd_buyItemPack(Cmd_buyItemPack.Request.Parameters parameters, Action<Cmd_buyItemPack.Response> onResponse)
		{
			return Send(new Cmd_buyItemPack(), parameters, onResponse);
		}

		public Cmd_buyAndEquipShield SendCmd_buyAndEquipShield(Cmd_buyAndEquipShield.Request.Parameters parameters, Action<Cmd_buyAndEquipShield.Response> onResponse)
		{
			return Send(new Cmd_buyAndEquipShield(), parameters, onResponse);
		}

		public Cmd_buyAndOpenMysteryBox SendCmd_buyAndOpenMysteryBox(Cmd_buyAndOpenMysteryBox.Request.Parameters parameters, Action<Cmd_buyAndOpenMysteryBox.Response> onResponse)
		{
			return Send(new Cmd_buyAndOpenMysteryBox(), parameters, onResponse);
		}

		public Cmd_equipItem SendCmd_equipItem(Cmd_equipItem.Request.Parameters parameters, Action<Cmd_equipItem.Response> onResponse)
		{
			return Send(new Cmd_equipItem(), parameters, onResponse);
		}

		public Cmd_collectSupply SendCmd_collectSupply(Cmd_collectSupply.Request.Parameters parameters, Action<Cmd_collectSupply.Response> onResponse)
		{
			return Send(new Cmd_collectSupply(), parameters, onResponse);
		}

		public Cmd_sendDefenseBragMail SendCmd_sendDefenseBragMail(Cmd_sendDefenseBragMail.Request.Parameters parameters, Action<Cmd_sendDefenseBragMail.Response> onResponse)
		{
			return Send(new Cmd_sendDefenseBragMail(), parameters, onResponse);
		}

		public Cmd_refillEnergyForHC SendCmd_refillEnergyForHC(Cmd_refillEnergyForHC.Request.Parameters parameters, Action<Cmd_refillEnergyForHC.Response> onResponse)
		{
			return Send(new Cmd_refillEnergyForHC(), parameters, onResponse);
		}

		public Cmd_unlockRepeatableMissionsSet SendCmd_unlockRepeatableMissionsSet(Cmd_unlockRepeatableMissionsSet.Request.Parameters parameters, Action<Cmd_unlockRepeatableMissionsSet.Response> onResponse)
		{
			return Send(new Cmd_unlockRepeatableMissionsSet(), parameters, onResponse);
		}

		public Cmd_consumeEnergyItem SendCmd_consumeEnergyItem(Cmd_consumeEnergyItem.Request.Parameters parameters, Action<Cmd_consumeEnergyItem.Response> onResponse)
		{
			return Send(new Cmd_consumeEnergyItem(), parameters, onResponse);
		}

		public Cmd_leaderboardsSync SendCmd_leaderboardsSync(Cmd_leaderboardsSync.Request.Parameters parameters, Action<Cmd_leaderboardsSync.Response> onResponse)
		{
			return Send(new Cmd_leaderboardsSync(), parameters, onResponse);
		}

		public Cmd_processAchievement SendCmd_processAchievement(Cmd_processAchievement.Request.Parameters parameters, Action<Cmd_processAchievement.Response> onResponse)
		{
			return Send(new Cmd_processAchievement(), parameters, onResponse);
		}

		public Cmd_resetAchievements SendCmd_resetAchievements(Cmd_resetAchievements.Request.Parameters parameters, Action<Cmd_resetAchievements.Response> onResponse)
		{
			return Send(new Cmd_resetAchievements(), parameters, onResponse);
		}

		public Cmd_ratedOrDeniedButtonPressed SendCmd_ratedOrDeniedButtonPressed(Cmd_ratedOrDeniedButtonPressed.Request.Parameters parameters, Action<Cmd_ratedOrDeniedButtonPressed.Response> onResponse)
		{
			return Send(new Cmd_ratedOrDeniedButtonPressed(), parameters, onResponse);
		}

		public Cmd_setGameSettings SendCmd_setGameSettings(Cmd_setGameSettings.Request.Parameters parameters, Action<Cmd_setGameSettings.Response> onResponse)
		{
			return Send(new Cmd_setGameSettings(), parameters, onResponse);
		}

		public Cmd_changeNickname SendCmd_changeNickname(Cmd_changeNickname.Request.Parameters parameters, Action<Cmd_changeNickname.Response> onResponse)
		{
			return Send(new Cmd_changeNickname(), parameters, onResponse);
		}

		/// <summary>
		/// With onlyOnce, nothing is sent while an earlier check is still unanswered.
		/// </summary>
		public Cmd_checkPartnerCurrency SendCmd_checkPartnerCurrency(Cmd_checkPartnerCurrency.Request.Parameters parameters, Action<Cmd_checkPartnerCurrency.Response> onResponse, object sender, bool onlyOnce)
		{
			// On the skip path the pending command is returned as it is. This caller's onResponse
			// is never attached, so it will not be called for this request.
			if (onlyOnce && _pendingPartnerCurrencyCheck != null)
			{
				GlobalLogger.Info("CGS: checkPartnerCurrency from {0} skipped, one is pending", sender);
				return _pendingPartnerCurrencyCheck;
			}
			// With onlyOnce false, a new check is always sent and replaces the field, even when an
			// earlier one is still pending.
			_pendingPartnerCurrencyCheck = new Cmd_checkPartnerCurrency();
			// This clearing handler is subscribed before Send adds the caller's handler. As long
			// as OnResponse runs its handlers in subscription order, the field is already null
			// when onResponse runs, so a new check can be started from inside it.
			_pendingPartnerCurrencyCheck.OnResponse += r => _pendingPartnerCurrencyCheck = null;
			return Send(_pendingPartnerCurrencyCheck, parameters, onResponse);
		}

		public Cmd_validateIAP SendCmd_validateIAP(string productId, Cmd_validateIAP.Request.Parameters parameters, Action<Cmd_validateIAP.Response> onResponse)
		{
			// Here productId is used only for this log line; the request itself carries just the
			// parameters.
			LoggerSingleton<GlobalLogger>.Info("CGS: validating purchase of {0}", productId);
			return Send(new Cmd_validateIAP(), parameters, onResponse);
		}

		public Cmd_markMailMessagesAsRead SendCmd_markMailMessagesAsRead(Cmd_markMailMessagesAsRead.Request.Parameters parameters, Action<Cmd_markMailMessagesAsRead.Response> onResponse)
		{
			return Send(new Cmd_markMailMessagesAsRead(), parameters, onResponse);
		}

		public Cmd_cheat SendCmd_cheat(Cmd_cheat.Request.Parameters parameters, Action<Cmd_cheat.Response> onResponse)
		{
			return Send(new Cmd_cheat(), parameters, onResponse);
		}

		public Cmd_setTutorialStep SendCmd_setTutorialStep(Cmd_setTutorialStep.Request.Parameters parameters, Action<Cmd_setTutorialStep.Response> onResponse)
		{
			return Send(new Cmd_setTutorialStep(), parameters, onResponse);
		}
		#endregion

		/// <summary>
		/// Forgets the commands not answered yet.
		/// </summary>
		public virtual void Restart()
		{
			// Dropping the handles means answers to these commands never reach RespondJson, so
			// their callbacks will not fire. Nothing here cancels the messages already handed to
			// TelbeTo.
			_pending.Clear();
			_pendingPartnerCurrencyCheck = null;
		}

		public override void Update()
		{
			base.Update();
			// FindAll copies the finished entries into a new list first. Removing them from
			// _pending inside the loop therefore does not change the collection being enumerated.
			foreach (var sent in _pending.FindAll(p => p.Value.isDone))
			{
				// The entry is removed before any response is handled. If a callback sends another
				// command or calls Restart, this entry is already gone and cannot be delivered
				// twice.
				_pending.Remove(sent);
				if (sent.Value.failed)
				{
					// A failed command gets only this log line; its onResponse is never called, so
					// callers receive no notice of the failure.
					GlobalLogger.Error("CGS: {0} failed", sent.Key.name);
				}
				else
				{
					// The raw response is handed over undecoded; turning it into the typed
					// Response is up to the command.
					sent.Key.RespondJson(sent.Value.response);
				}
			}
		}

		/// <summary>
		/// The constraint ties TParameters and TResponse to the command type. A callback of the
		/// wrong response type therefore fails to compile instead of failing at runtime.
		/// </summary>
		protected T Send<T, TParameters, TResponse>(T cmd, TParameters parameters, Action<TResponse> onResponse) where T : Cmd<TParameters, TResponse>
		{
			cmd.parameters = parameters;
			// The handler is attached before sending. Responses are only delivered from Update, so
			// even a message that completes at once still finds it.
			cmd.OnResponse += onResponse;
			// Listeners see the command with its parameters already set, but before it is recorded
			// or queued for sending.
			CommandSent.InvokeEvent(cmd);
			Env.sessionWriter.WriteCommand(cmd);
			// Execute is virtual, so a subclass can replace the transport while keeping the
			// callback wiring, event and session recording above.
			Execute(cmd);
			// The command is returned so the caller can keep it or subscribe more handlers to
			// OnResponse.
			return cmd;
		}

		/// <summary>
		/// Sends the command as {"command": name, "parameters": {...}}.
		/// </summary>
		protected virtual void Execute(Cmd cmd)
		{
			// For a command whose name is N, the body is an object with "command" set to N and
			// "parameters" set to the command's RequestParameters, encoded in a single call.
			string body = JSONCodec.Encode(new Dictionary<string, object> { { "command", cmd.name }, { "parameters", cmd.RequestParameters } }, false);
			// The handle returned by SendCGSMessage is stored next to its command, so Update can
			// poll isDone and failed and read the response from it.
			_pending.Add(new KeyValuePair<Cmd, CustomGameServerMessageMessage>(cmd, Env.telbeto.SendCGSMessage(body, 0f)));
		}
	}
}

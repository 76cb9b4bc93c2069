/*
 * Serves mail from an in-memory inbox seeded with test Defense and Attack messages. Each inbox
 * call waits half a second through SimulateDelay and then answers SUCCESS from that one list, so
 * counts, fetches, read marks and deletions all act on the same Messages. The static builders give
 * each message an id from a shared counter and encode its body as JSON. TestReceiveMessage and
 * ReceiveAttackMessage add new messages, and TestReceiveMessage also requires the flag set by
 * SubscribeToMailMessages.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;

namespace Services
{
	public class MailOffline : Mail
	{
	#region Test methods

		private bool _subscribed = false;

		/// <summary>
		/// Built at construction, so Env.serverTime must already be usable then; the builders run
		/// in order, so with the counter at 0 the ids are email_id_Pasha_1, email_id_Masha_2 and so
		/// on, and each read flag is random.
		/// </summary>
		private List<zenmetor.Telbeto.MailMessage> Messages = new List<zenmetor.Telbeto.MailMessage> {
			CreateDefenseTestMessage("Pasha", true, true, 2, 100, 10),
			CreateDefenseTestMessage("Masha", true, false, 1, 125, 15),
			CreateDefenseTestMessage("Sasha", false, true, -2, -200, -20),
			CreateDefenseTestMessage("Kasha", false, false, -1, -200, -20),

			CreateAttackTestMessage("Pasha", true, 100, 10, 100, 2),
			CreateAttackTestMessage("Kasha", false, 0, 1, -100, -2)
		};

		/// <summary>
		/// Filters anew on every access, returning a fresh list.
		/// </summary>
		private List<zenmetor.Telbeto.MailMessage> UnreadMessages { get { return Messages.FindAll(m => !m.isRead); } }

		public static void TestReceiveMessage()
		{
			var mailOffline = Env.mail as MailOffline;
			Assertion.Check(mailOffline != null, "MailOffline test functions called when current mail service is not MailOffline");
			// Test messages may only arrive after SubscribeToMailMessages and before Unsubscribe.
			Assertion.Check(mailOffline._subscribed, "Mail message received before subscription to it");

			zenmetor.Telbeto.MailMessage message;
			bool win = GetRandomBool();
			bool hadAttackedByRevenge = false;
			// Range with int bounds excludes the upper one, so each reward is 100 to 200.
			int vaultReward = UnityEngine.Random.Range(100, 201);
			int supplyReward = UnityEngine.Random.Range(100, 201);
			int rewardFromVault = 0;
			int rewardFromSupply = 0;

			// A defender who won loses nothing and was not attacked by revenge; a loser has both
			// rewards taken and a random revenge flag.
			if(!win)
			{
				hadAttackedByRevenge = GetRandomBool();
				rewardFromVault = vaultReward;
				rewardFromSupply = supplyReward;
			}

			// The points come from the defender's outcome key and go unchanged into both messages.
			int vp = Zenmetor.ContractKiller3.Model.RefUtils.GetInt(Env.play.reference, win ? "vp_win" : "vp_lose");
			message = CreateDefenseTestMessage("trololosha", win, hadAttackedByRevenge, vp, rewardFromVault, rewardFromSupply);
			mailOffline.Messages.Add(message);

			win = !win;

			// The attacker takes exactly what the defender lost, e.g. a defender loss with a vault
			// reward of 150 gives the attacker 150.
			rewardFromVault = win ? vaultReward : 0;
			rewardFromSupply = win ? supplyReward : 0;
			int exp = win ? 10 : 1;
			// The message builder takes the attacker's outcome, the flipped flag.
			message = CreateAttackTestMessage("trololosha", win, rewardFromVault, rewardFromSupply, exp, vp);
			mailOffline.Messages.Add(message);

			// Both messages join the inbox, but only the attack message is announced.
			mailOffline.OnMailMessage(new zenmetor.Telbeto.MailMessageNotification{ message = message });
		}

		/// <summary>
		/// Range(0, 2) yields 0 or 1, so each result has even odds.
		/// </summary>
		private static bool GetRandomBool() { return UnityEngine.Random.Range(0, 2) > 0; }

		/// <summary>
		/// Static, so numbering runs on across all builders and instances.
		/// </summary>
		private static int _messageNumber = 0;
		private static zenmetor.Telbeto.MailMessage CreateAttackTestMessage(string nickname, bool win, int rewardFromVault, int rewardFromSupply, int exp, int vp)
		{
			_messageNumber++;
			zenmetor.Telbeto.MailMessage message = new zenmetor.Telbeto.MailMessage{
				id = "email_id_" + nickname + "_" + _messageNumber,
				fromPlayerInfo = new zenmetor.Telbeto.PlayerInfo("uid_" + nickname, nickname),
				toPlayerInfo = null,
				subject = "Attack",
				body = CreateTestAttackMessageBody(win, rewardFromVault, rewardFromSupply, exp, vp),
				isRead = GetRandomBool(),
				createDate = Env.serverTime.UtcNow
			};

			return message;
		}

		private static zenmetor.Telbeto.MailMessage CreateDefenseTestMessage(string nickname, bool win, bool attackedByRevenge, int vp, int rewardFromVault, int rewardFromSupply)
		{
			_messageNumber++;
			zenmetor.Telbeto.MailMessage message = new zenmetor.Telbeto.MailMessage{
					id = "email_id_" + nickname + "_" + _messageNumber,
					fromPlayerInfo = new zenmetor.Telbeto.PlayerInfo("uid_" + nickname, nickname),
					toPlayerInfo = null,
					subject = "Defense",
					body = CreateTestDefenseMessageBody(win, attackedByRevenge, vp, rewardFromVault, rewardFromSupply),
					isRead = GetRandomBool(),
					createDate = Env.serverTime.UtcNow
				};

			return message;
		}

		/// <summary>
		/// Unlike the other builders, its id has no nickname and the message always starts unread.
		/// </summary>
		private static zenmetor.Telbeto.MailMessage CreatePVPEventFinishedTestMessage(long rank, string eventID)
		{
			_messageNumber++;
			zenmetor.Telbeto.MailMessage message = new zenmetor.Telbeto.MailMessage{
				id = "email_id_" + _messageNumber,
				fromPlayerInfo = new zenmetor.Telbeto.PlayerInfo("uid_PVPEvent", "PVPEvent"),
				toPlayerInfo = null,
				subject = "PVPEventFinished",
				body = CreateTestPVPEventFinishedMessageBody(rank, eventID),
				isRead = false,
				createDate = Env.serverTime.UtcNow
			};

			return message;
		}

        private static string CreateTestAttackMessageBody(bool win, int rewardFromVault, int rewardFromSupply, int exp, int vp)
        {
            AttackBody body = new AttackBody();
            // Maps the reward fields straight onto RewardData, which JSONCodec then encodes as the
            // body.
            body.data = new RewardData() { Win = win, ThirdCurrencyVault = rewardFromVault, ThirdCurrencySupply = rewardFromSupply, Experience = exp, VictoryPoints = vp };
            return JSONCodec.Encode(body, true);
        }

		private static string CreateTestDefenseMessageBody(bool won, bool attackedByRevenge, int victoryPoints, int rewardFromVault, int rewardFromSupply)
		{
			DefenseBody body = new DefenseBody();
			body.hadAttackedByRevenge = attackedByRevenge;
			body.hadWin = won;
			body.vp = victoryPoints;
			body.tcVaultStolen = rewardFromVault;
			body.tcSupplyStolen = rewardFromSupply;

			return JSONCodec.Encode(body, true);
		}

		private static string CreateTestPVPEventFinishedMessageBody(long rank, string eventID)
		{
			PVPEventFinishedBody body = new PVPEventFinishedBody();
			body.leaderboardRank = rank;
			body.leaderboard = eventID;

			return JSONCodec.Encode(body, true);
		}
	#endregion Test methods
		#region Service

		/// <summary>
		/// Counts are taken when the delay expires, not when the call is made, so changes in
		/// between show.
		/// </summary>
		protected override void GetTelbeToInboxStatus(Action<zenmetor.Telbeto.GetInboxStatusResponse> onSucceed, Action onFail)
		{
			SimulateDelay(0.5f, ()=>
			{
				var response = new zenmetor.Telbeto.GetInboxStatusResponse {
					status = zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS,
					totalMailCount = Messages.Count,
					unreadMailCount = UnreadMessages.Count
				};
				LangUtils.InvokeEvent(onSucceed, response);
			});
		}

		protected override void GetTelbeToMail(Action<zenmetor.Telbeto.GetMailResponse> onSucceed, Action onFail, bool unreadMessagesOnly)
		{
			SimulateDelay(0.5f, ()=>
			{
				// The response holds the live Messages list, not a copy, so later changes to the
				// inbox show through it; everything is reported as one page.
				var response = new zenmetor.Telbeto.GetMailResponse {
					status = zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS,
					page = 0,
					size = Messages.Count,
					totalSize = Messages.Count,
					totalPages = 1,
					messages = Messages
				};
				LangUtils.InvokeEvent(onSucceed, response);
			});
		}

		protected override void MarkTelbeToMailAsRead(string id, Action<zenmetor.Telbeto.MarkMailAsReadResponse> onSucceed, Action onFail)
		{
			SimulateDelay(0.5f, ()=>
			{
				// An unknown id changes nothing and still answers SUCCESS; duplicate ids are all
				// marked.
				Messages.FindAll(m => m.id == id).ForEach(m => m.isRead = true);
				LangUtils.InvokeEvent(onSucceed, new zenmetor.Telbeto.MarkMailAsReadResponse { status = zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS });
			});
		}

		protected override void DeleteTelbeToMail(string id, Action<zenmetor.Telbeto.DeleteMailResponse> onSucceed, Action onFail)
		{
			SimulateDelay(0.5f, ()=>
			{
				// As with marking, every message with the id goes, and removing none is still a
				// success.
				Messages.RemoveAll(m => m.id == id);
				LangUtils.InvokeEvent(onSucceed, new zenmetor.Telbeto.DeleteMailResponse { status = zenmetor.Telbeto.TelbetoResponseStatus.SUCCESS });
			});
		}

		protected override void SubscribeToMailMessages()
		{
			_subscribed = true;
		}

		protected override void Unsubscribe()
		{
			_subscribed = false;
		}

		#endregion Service
		#region Offline back end

		/// <summary>
		/// The player who sent the inbox's defense mail under that player id, or null.
		/// </summary>
		public zenmetor.Telbeto.PlayerInfo FindAttacker(string playerId)
		{
			return FindAttacker(Messages, playerId);
		}

		/// <summary>
		/// The player who sent the defense mail of the inbox under that player id, or null.
		/// </summary>
		public static zenmetor.Telbeto.PlayerInfo FindAttacker(List<zenmetor.Telbeto.MailMessage> inbox, string playerId)
		{
			// Find returns the first match, so with several Defense mails from one sender the
			// earliest added wins.
			zenmetor.Telbeto.MailMessage defense = inbox.Find(m => m.subject == "Defense" && m.fromPlayerInfo.playerId == playerId);
			return defense != null ? defense.fromPlayerInfo : null;
		}

		/// <summary>
		/// A duel the player fought lands in the inbox, unread, as the Attack mail from its opponent;
		/// answers the mail's id.
		/// </summary>
		public string ReceiveAttackMessage(string nickname, RewardData reward)
		{
			zenmetor.Telbeto.MailMessage message = CreateAttackTestMessage(nickname, reward.Win, reward.ThirdCurrencyVault, reward.ThirdCurrencySupply, reward.Experience, reward.VictoryPoints);
			// Overrides the random read flag the builder set.
			message.isRead = false;
			Messages.Add(message);
			// The id lets callers mark or delete this mail later.
			return message.id;
		}

		#endregion Offline back end
		#region Helpers

		private void SimulateDelay(float delay, Action onDelayExpired)
		{
			// Chains a delay of the given seconds before the callback and starts the chain.
			ActionSequence sequence = new ActionSequence(new ActionDelayRealtimeSec(delay), new ActionCall(onDelayExpired));
			sequence.Start();
		}

		#endregion Helpers
	}
}

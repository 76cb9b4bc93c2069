/*
 * Builds the battle log page. Each time the page is enabled it waits until mail can be fetched,
 * then turns the newest messages into attack and defense rows stacked in a grid. Brag messages are
 * attached to the defense rows they answer. Init must supply the scroll view and grid before the
 * mail reply arrives, because the rows are built under that grid. A revenge tap on a defense row
 * goes through an energy check, an opponent lookup and a duel registration before a PVP mission
 * starts.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
    public class BattleLogPage : MonoBehaviour
    {
		public GameObject loadingPlate;
		public GameObject errorPlate;
	
		UIScrollView _scrollView;
		UIGrid _uiGrid;	
		private int _maxMessagesCount;

        void Awake()
        {           
			// Upper limit on the rows built per fetch, read once from reference data.
			_maxMessagesCount = Zenmetor.ContractKiller3.Model.RefUtils.GetInt(Env.play.reference, "max_battlelog_messages_count");
		}
				
		void OnEnable()
		{
			GetMail();
		}
	
		void OnDestroy()
		{
		}

		public void Init(UIScrollView scrollView, UIGrid uiGrid)
		{
			_scrollView = scrollView;
			_uiGrid = uiGrid;
		}

		/// <summary>
		/// Each defense row takes text from at most one brag. A brag that matches no row, or a row
		/// that was already matched, is ignored. A lost defense left without a brag gets the
		/// localized "nothing" text, which also switches it to the taller full mode. Won defenses
		/// without a brag stay compact.
		/// </summary>
		public static void AddBragMessages(List<DefenseLogPlate> defensePlates, List<MailMessage> bragMessagesList)
		{
			List<DefenseLogPlate> bragPlates = new List<DefenseLogPlate>(defensePlates);
			foreach (var m in bragMessagesList)
			{
				DefenseBragBody bragBody = JSONCodec.Decode<DefenseBragBody>(m.body);	
				var defensePlate = bragPlates.Find(p => p.Message.id == bragBody.defenseMailId);
				if (defensePlate != null)
				{
					defensePlate.SetBragText(bragBody.text);
					bragPlates.Remove(defensePlate);
				}
			}

			string nothingSaid = Zenmetor.Localization.Strings.GetString("LID_NOTHING");
			foreach (var p in bragPlates)
			{
				if (!p.DefenseWon)
				{
					p.SetBragText(nothingSaid);
				}
			}
		}

		/// <summary>
		/// Stacks rows downward from y = 0 with a 10-unit gap, each centred on its own scaled
		/// height. Heights of 80 and 160 at scale 1 give centres at -40 and -170.
		/// </summary>
		public static void RepositionLogPlates(IEnumerable<BaseLogPlate> plates)
		{
			float prevY = 0;
			foreach (var plate in plates)
			{
				float plateHeight = plate.GetHeight() * plate.transform.localScale.y;
				plate.transform.SetLocalPosition(0, prevY - plateHeight / 2, 0);
				prevY -= (plateHeight + 10);
			}
		}

		private void GetMail()
		{
			loadingPlate.SetActive(true);
			errorPlate.SetActive(false);
			// The fetch starts only after the mail service reports it is ready. The result comes
			// back through OnMailReceived or OnMailReceiveFailed.
			new ActionSequence(new ActionTrigger(() => Env.mail.IsReadyToGetMail()),
			                   new ActionCall(() => Env.mail.GetMail(OnMailReceived, OnMailReceiveFailed))).Start();
        }
	
		public void OnMailReceiveFailed()
		{
			loadingPlate.SetActive(false);
			errorPlate.SetActive(true);
		}

		public void OnMailReceived(IEnumerable<MailMessage> messages)
        {
			// The reply can arrive after the page is destroyed. Unity's overloaded equality makes
			// a destroyed component compare equal to null, so this returns without touching it.
			if (this == null || this.gameObject == null) 
			{
				return;
			}
					
			// A reply that arrives while the page is inactive builds no rows, but both plates are
			// still hidden below.
			if (messages != null && gameObject.activeInHierarchy)
			{						
				List<MailMessage> allMessages = new List<MailMessage>(messages);
				// Newest first, so the limit keeps the most recent messages.
				allMessages.Sort((m1, m2) => m2.createDate.CompareTo(m1.createDate));	
				List<MailMessage> bragMessages = new List<MailMessage>();
				List<DefenseLogPlate> defensePlates = new List<DefenseLogPlate>();
								
				List<BaseLogPlate> allPlates = new List<BaseLogPlate>();
				int messagesCount = 0;
				foreach (var m in allMessages)
				{
					// Messages past the limit are deleted on the server.
					if (messagesCount >= _maxMessagesCount)
					{
						Env.mail.DeleteMailTelbeTo(m.id);
						continue;
					}
										
					// Brags do not count toward the limit and are never marked as read. A subject
					// other than the three known ones builds no row but still counts and is marked
					// read. With a limit of 2 and messages Attack, DefenseBrag, Defense, Attack,
					// the last attack is deleted.
					bool isBragMessage = false;				
					switch (m.subject)
					{
					case "Attack":
						var attackPlate = AttackLogPlate.Create(_uiGrid.transform, m, _scrollView);
						allPlates.Add(attackPlate);
						break;
					case "Defense":
						// The revenged-mail list decides whether the row offers revenge. Taps come
						// back to OnRevenge.
						var defensePlate = DefenseLogPlate.Create(_uiGrid.transform, m, Env.play.rules.gameState.RevengedMails, OnRevenge, _scrollView);
						defensePlates.Add(defensePlate);
						allPlates.Add(defensePlate);
						break;
					case "DefenseBrag":
						isBragMessage = true;
						bragMessages.Add(m);
						break;
					}
						
					if (!isBragMessage)
					{
						messagesCount++;
					}	

					if (!m.isRead && !isBragMessage)
					{
						Env.mail.MarkAsReadTelbeTo(m.id);
					}
				}

				// Brags are matched against every defense row, so this pass runs only after the
				// loop has created them all.
				AddBragMessages(defensePlates, bragMessages);
				// Positioning comes after the brag pass because that pass can double a defense
				// row's height.
				RepositionLogPlates(allPlates);
				_scrollView.ResetPosition();
			}
			loadingPlate.SetActive(false);
			errorPlate.SetActive(false);
        }
		
		void OnRevenge(MailMessage message)
		{												
			Env.kontagent.PROG__MATCH_MAKING(true);			
			if (!Env.play.rules.CanConsumeEnergy())
			{
				Env.kontagent.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NO_ENERGY);
				EnergyDialog.Create();
				return;
			}
					
			// OnOpponentDataReceived turns the auto resolver back on when the opponent cannot be
			// fought.
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			// Looks up the attacker by player id. When the response has no duel data, the room set
			// id falls back to an empty string.
			Env.play.FindOpponent(message.fromPlayerInfo.playerId, 
				CountableItem.Type.hc, 
				0, 
				false, 
				(Cmd_findOpponent.Response response) =>
				{					
					DialogWait.HideModal();
					OnOpponentDataReceived(message, response.opponentStats, response.locked, response.duelData != null ? response.duelData.opponentRoomSetId : string.Empty);
				});
		}

		void OnOpponentDataReceived(MailMessage message, OpponentStats opponentStats, bool locked, string opponentRoomSetId)
		{
			// A locked opponent or missing stats ends the revenge with a dialog and a logged
			// failure reason.
			if (locked || (opponentStats == null))
			{
				Env.kontagent.PROG__MATCH_MAKING_FAIL(locked ? Analytics.Calculator.FindOpponentFailReason.OPP_IN_MATCH_3 : Analytics.Calculator.FindOpponentFailReason.OPP_NOT_FOUND);
				StandardDialog.CreateOK(Zenmetor.Localization.Strings.GetString("LID_CANNOT_REVENGE_TITLE"), Zenmetor.Localization.Strings.GetString("LID_OPPONENT_IS_ONLINE"), null);

				Env.netflow.EnableAutoResolver();
				return;	
			}
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			// The duel is registered under the defense mail's id, and the mission starts only from
			// its callback.
			Env.play.StartDuel(message.id, 
				delegate() 
				{
					DialogWait.HideModal();
					StartDuel(opponentStats, opponentRoomSetId);
				}
			);
		}

		List<BaseUpgradeRef> GetOpponentBaseUpgrades(OpponentStats stats)
		{
			return InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, stats.baseData.Upgrades, stats.baseData.UnitSetId);
		}

		void StartDuel(OpponentStats opponentStats, string opponentRoomSetId)
		{
			Env.staticData.OpponentName = opponentStats.name;

			// Rebuilds the opponent's base from the room set, unit set, upgrade references and
			// level, and pairs it with their weapons in a PVP mission.
			PrototypeGame.Mission = MissionDescriptor.CreatePVP(new BaseDescriptor(opponentRoomSetId, opponentStats.baseData.UnitSetId, GetOpponentBaseUpgrades(opponentStats), opponentStats.level), opponentStats.weapons, opponentStats.weaponUpgrades, true);
			Env.kontagent.PROG__MISSION_STARTED__PVP(opponentStats.victoryPoints);
			PrototypeGame.Start();
		}
	}			
}

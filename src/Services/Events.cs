using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.JSON;
using System;

namespace Services
{
	using UnityEngine;
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Game.Server;
	
	/// <summary>
	/// Handles PvP event results that arrive by mail, and the once-per-event VIP announcement.
	/// </summary>
	public class Events : Service, Zenmetor.Message.ISubscriber , MessageMailReceived.ISubscriber
	{
		private const string LAST_VIP_EVENT_NAME = "last_vip_event_announced";
		
		public override void StartUp()
		{
			base.StartUp();
			GameMessenger.Get<MessageMailReceived>().Subscribe(this);
		
		}
		
		public override void ShutDown()
		{
			base.ShutDown();
			GameMessenger.Get<MessageMailReceived>().Unsubscribe(this);
		}
		//The GameMessage Event Handler
		public void OnMailReceived(IEnumerable<MailMessage> messages)
		{
			
			// Mail that arrives during gameplay, or before the game has started (a dialog would go
			// with the loading scene), is ignored here and is handled again on a later mail message.
			if(Env.flags.Has(EnvFlags.GameplayRunning) || !Env.flags.Has(EnvFlags.GameStarted))
			{
				return;
			}			
			List <MailMessage> eventMessages = new List<MailMessage>(messages);
			ProcessEventFinishedMessages(eventMessages);
			ProcessEventLostDuelMessages(eventMessages);
		}
		//Process PvP Event Finished MEssage
		private void ProcessEventFinishedMessages(List<MailMessage> eventMessages)
		{
			List<MailMessage> eventFinishedMessages = eventMessages.FindAll(delegate(MailMessage m)
				{ 
				  return m.isRead == false && m.subject == "PVPEventFinished";
				}
			);
				
			// Oldest first by createDate.
			eventFinishedMessages.Sort(delegate(MailMessage x, MailMessage y)
				{
					return x.createDate.CompareTo(y.createDate);
				}
			);
			
			// Only one result is shown per batch; the rest are marked read, so they are not shown
			// later.
			for(int i =0; i< eventFinishedMessages.Count; i++)
					{
				//Process the earliest event mail, mark the rest as read
						if(i == 0)
						{
							PVPEventFinishedBody body = JSONCodec.Decode<PVPEventFinishedBody>(eventFinishedMessages[i].body);
							Env.play.PVPEventFinished(body,eventFinishedMessages[i].id);
						}
						else 
						{
							Env.mail.MarkAsReadTelbeTo(eventFinishedMessages[i].id, delegate{return;});
						}
					}
		}
		// check for PVPeventLost Duels
		private void ProcessEventLostDuelMessages(List<MailMessage> eventMessages)
		{
			// The subject string includes "Body" and has to match the server exactly.
			List<MailMessage> eventLostMessages = eventMessages.FindAll(delegate(MailMessage m)
				{ 
					return m.isRead == false && m.subject == "PVPEventLostDuelBody";
				}
			);
			for(int i =0; i< eventLostMessages.Count; i++)
			{
				//Process the first lost duel mail, mark the rest as read
				if(i == 0)
				{
					PVPEventLostDuelBody body = JSONCodec.Decode<PVPEventLostDuelBody>(eventLostMessages[i].body);
					Env.play.PVPEventLostDuel(body,eventLostMessages[i].id);
				}
				else 
				{
					Env.mail.MarkAsReadTelbeTo(eventLostMessages[i].id, delegate{return;});
				}
			}
		}
		
		//Show Proper VIP EVent popup and then transition to PVP EVent
		public void TryShowNewVIPEventPopup()
		{
			if(!ScreensManager.Exists()) return;
			
			// During campaign reorganizing the popup waits for a later call.
			if( ScreensManager.Instance.GetCurrentScreen() is PVECampaignScreen && ( ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen ).IsReorganizing )
			{
				return;
			}

			Zenmetor.ContractKiller3.Model.VIPEventRef vipEventInfo = Env.play.rules.GetCurrentVIPEvent();
			// The last announced id is kept in PlayerPrefs, so each VIP event is shown once per
			// device, across sessions too.
			if( vipEventInfo != null && vipEventInfo.id != PlayerPrefs.GetString( LAST_VIP_EVENT_NAME ) )
			{
				PlayerPrefs.SetString( LAST_VIP_EVENT_NAME, vipEventInfo.id );
				VIPEventStartedDialog.Create( vipEventInfo );
			}
		}
		
	}
}

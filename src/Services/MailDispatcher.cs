/*
 * Fetches mail through Env.mail whenever the unread count changes, or when a telbeto mail
 * notification arrives while screens exist. It stores the result and raises MailReceived. For each
 * failed defense report not seen before, it records analytics once, as a currency sink of the
 * stolen vault amount.
 */
using System;
using System.Collections.Generic;
using Analytics;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;

namespace Services
{
	public class MailDispatcher : Service, Zenmetor.Message.ISubscriber, MessageUnreadMailCountChanged.ISubscriber
	{
		public event EventHandler<MailReceivedEventArgs> MailReceived;
		public System.Action MailRecieveFailed;
		
		public IEnumerable<zenmetor.Telbeto.MailMessage> LastReceivedMailMessages
		{
			get;
			private set;
		}
		
		public override void StartUp ()
		{
			base.StartUp ();
			GameMessenger.Get<MessageUnreadMailCountChanged>().Subscribe( this );
			
			zenmetor.Telbeto.Telbeto.Instance.AddMailMessageCallback(OnTelbetoMailMessage);
		}
		
		public override void ShutDown ()
		{
			// Unsubscribing from all messages also covers the unread-count subscription made in
			// StartUp.
			GameMessenger.UnsubscribeFromAll( this );
			
			zenmetor.Telbeto.Telbeto.Instance.RemoveMailMessageCallback(OnTelbetoMailMessage);
			
			base.ShutDown ();
		}
		
		public void OnUnreadMailCountChanged ()
		{
			Poll();
		}

		public void Poll()
		{
			Env.mail.GetMail( OnMailReceived, MailRecieveFailed, true );
		}

		private void OnMailReceived( List<zenmetor.Telbeto.MailMessage> messages )
		{
			LastReceivedMailMessages = messages;
			if( this.MailReceived != null )
			{
				// Subscribers receive a read-only wrapper over the same list.
				this.MailReceived( this, new MailReceivedEventArgs( messages.AsReadOnly() ) );
			}

			for( int i = 0; i < messages.Count; i++ )
			{
				if( messages[ i ].subject == "Defense" )
				{
					// The registration check keeps a defense mail from being counted again on
					// later polls.
					if( !Calculator.IsKontagentAlreadyRegisterMail( messages[ i ].id ) )
					{
						Calculator.RegisterMail( messages[ i ].id );
						
						DefenseBody body = JSONCodec.Decode<DefenseBody>( messages[ i ].body );
						if( !body.hadWin )
						{
							// The amount is passed negated, so 500 stolen becomes -500.
							Env.kontagent.ECO__CURRENCY_SINK( -body.tcVaultStolen, Zenmetor.ContractKiller3.Model.CountableItem.Type.tc, Kontagent.SINK_REASON.DEFENSE_FAILURE );
						}
					}
				}
			}
		}

		private void OnTelbetoMailMessage(zenmetor.Telbeto.MailMessageNotification notif)
		{
			if(ScreensManager.Exists())
				Poll();
		}
	}
}

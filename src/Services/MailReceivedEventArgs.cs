/*
 * Carries a read-only view of the mail messages from one MailDispatcher fetch to MailReceived
 * handlers.
 */
using System;
using System.Collections.ObjectModel;
using zenmetor.Telbeto;

namespace Services
{
	public class MailReceivedEventArgs : EventArgs
	{
		public MailReceivedEventArgs( ReadOnlyCollection<MailMessage> messages )
		{
			Messages = messages;
		}

		public ReadOnlyCollection<MailMessage> Messages { get; private set; }
	}
}

using System.Collections.Generic;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// New mail arrived.
	/// </summary>
	public class MessageMailReceived : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMailReceived(IEnumerable<MailMessage> messages);
		}

		public void Send(IEnumerable<MailMessage> messages)
		{
			SendAll(s => (s as ISubscriber).OnMailReceived(messages));
		}
	}

	/// <summary>
	/// Fetching the mail failed.
	/// </summary>
	public class MessageMailReceiveFailed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMailReceiveFailed();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnMailReceiveFailed());
		}
	}

	/// <summary>
	/// The number of unread mails changed.
	/// </summary>
	public class MessageUnreadMailCountChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnreadMailCountChanged();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnUnreadMailCountChanged());
		}
	}

	/// <summary>
	/// Seconds left until the next energy bar, sent each second.
	/// </summary>
	public class MessageEnergyRestoreTimeRemaining : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnergyRestoreTimeRemaining(int seconds);
		}

		public void Send(int seconds)
		{
			SendAll(s => (s as ISubscriber).OnEnergyRestoreTimeRemaining(seconds));
		}
	}

	/// <summary>
	/// The active leaderboards were updated.
	/// </summary>
	public class MessageLeaderboardsUpdated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLeaderboardsUpdated();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnLeaderboardsUpdated());
		}
	}

	/// <summary>
	/// A scheduled override of the reference tables began or ended.
	/// </summary>
	public class MessageOverrideChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnOverrideChanged();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnOverrideChanged());
		}
	}

	/// <summary>
	/// An item's timer ran out.
	/// </summary>
	public class MessageWatchdogItemExpired : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnWatchdogItemExpired(string itemId);
		}

		public void Send(string itemId)
		{
			SendAll(s => (s as ISubscriber).OnWatchdogItemExpired(itemId));
		}
	}

	/// <summary>
	/// The base's accrued supply changed.
	/// </summary>
	public class MessageSupplyChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnSupplyChanged();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnSupplyChanged());
		}
	}
}

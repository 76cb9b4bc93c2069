// Stands in for the ACustomerSupport help-desk SDK: no help-desk messages are waiting; opening
// the help desk and revenue tracking log one line.
using System;

namespace Zenmetor.Plugins.ACustomerSupport
{
	public class NotificationReceivedEventArgs : EventArgs
	{
		public int NotificationCount { get; private set; }

		public NotificationReceivedEventArgs(int count)
		{
			NotificationCount = count;
		}
	}

	public static class CustomerSupport
	{
		public static event EventHandler<NotificationReceivedEventArgs> NotificationReceived;

		public static int NotificationCount { get; private set; }

		public static void Init()
		{
			global::AStats.Log("CustomerSupport", "Init");
		}

		public static void Launch()
		{
			global::AStats.Log("CustomerSupport", "help desk opened");
		}

		public static void QueryNotifications()
		{
			if (NotificationReceived != null)
			{
				NotificationReceived(null, new NotificationReceivedEventArgs(NotificationCount));
			}
		}

		public static void TrackRevenueInUsd(string productId, decimal price)
		{
			global::AStats.Log("CustomerSupport", "revenue " + price + " USD for " + productId);
		}
	}
}

// Stands in for the ANotificationManager local-notification bridge: scheduled notifications are
// kept in Scheduled and never fire by themselves.
using System;
using System.Collections.Generic;

public static class ANotificationManager
{
	public class Notification
	{
		public DateTime fireTimeUtc;
		public string message;
		public string uri;
	}

	/// <summary>
	/// The notifications scheduled and not cleared, for a test or host to list.
	/// </summary>
	public static readonly List<Notification> Scheduled = new List<Notification>();

	static bool enabled;

	public static void Init()
	{
		AStats.Log("ANotificationManager", "Init");
	}

	public static bool IsEnabled()
	{
		return enabled;
	}

	public static void SetEnabled(bool value)
	{
		enabled = value;
	}

	public static void ScheduleNotificationSecFromNow(int seconds, string message, string uri)
	{
		Schedule(DateTime.UtcNow.AddSeconds(seconds), message, uri);
	}

	public static void ScheduleNotificationMillisFromEpoch(long millis, string message, string uri)
	{
		Schedule(DateTimeOffset.FromUnixTimeMilliseconds(millis).UtcDateTime, message, uri);
	}

	static void Schedule(DateTime fireTimeUtc, string message, string uri)
	{
		if (!enabled)
		{
			return;
		}
		Scheduled.Add(new Notification { fireTimeUtc = fireTimeUtc, message = message, uri = uri });
		AStats.Log("ANotificationManager", "scheduled for " + fireTimeUtc.ToString("u") + ": " + message);
	}

	/// <summary>
	/// None has fired, so none is shown to clear.
	/// </summary>
	public static void ClearActiveNotifications()
	{
		AStats.Log("ANotificationManager", "no notification shown to clear");
	}

	public static void ClearScheduledNotifications()
	{
		Scheduled.Clear();
	}
}

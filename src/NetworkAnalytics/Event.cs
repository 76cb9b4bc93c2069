namespace NetworkAnalytics
{
	/// <summary>
	/// Kinds of network operation whose timing EventData reports.
	/// </summary>
	public static class Event
	{
		public enum Type
		{
			TelbeToInit,
			DCPUpdate,
			Authentication,
			CGSMessage,
			Leaderboards,
			Mail
		}
	}
}

using System;
using Newtonsoft.Json.Linq;

namespace Zenmetor.ContractKiller3.Reference
{
	/// <summary>
	/// One override: the new value of a field of the row id.
	/// </summary>
	public class Patch
	{
		public string id;
		public string property;
		public JToken value;
	}

	public class TimeRange
	{
		public DateTime start;
		public DateTime end;
	}

	/// <summary>
	/// When a patch runs: from start to end, again every repeat_days days if repeat_days is set.
	/// </summary>
	public class Timing
	{
		public DateTime start;
		public DateTime end;
		public int repeat_days;

		/// <summary>
		/// The range running at now, else the next one to come; null when none is left.
		/// </summary>
		public TimeRange GetCloseRange(DateTime now)
		{
			TimeSpan shift = TimeSpan.Zero;
			if (repeat_days > 0 && now >= end)
			{
				TimeSpan period = TimeSpan.FromDays(repeat_days);
				shift = TimeSpan.FromTicks(((now - end).Ticks / period.Ticks + 1) * period.Ticks);
			}
			if (now >= end + shift)
			{
				return null;
			}
			return new TimeRange { start = start + shift, end = end + shift };
		}
	}
}

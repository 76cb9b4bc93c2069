using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Reference;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Groups of changes, each applied while one of its timings runs.
	/// </summary>
	public class PatchingSchedule<T>
	{
		public class Patch<TChange>
		{
			public List<TChange> changes = new List<TChange>();
			public List<Timing> timings = new List<Timing>();
		}

		/// <summary>
		/// A change that applies now, with the time range it applies in.
		/// </summary>
		public class OngoingPatch
		{
			public T patch;
			public TimeRange timeRange;
		}

		public List<Patch<T>> patches = new List<Patch<T>>();

		public List<OngoingPatch> GetOngoingPatches(DateTime now)
		{
			List<OngoingPatch> result = new List<OngoingPatch>();
			foreach (Patch<T> group in patches)
			{
				foreach (Timing timing in group.timings)
				{
					TimeRange range = timing.GetCloseRange(now);
					if (range != null && range.start <= now)
					{
						foreach (T change in group.changes)
						{
							result.Add(new OngoingPatch { patch = change, timeRange = range });
						}
					}
				}
			}
			return result;
		}
	}
}

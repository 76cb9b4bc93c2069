/*
 * Tracks when a time-scheduled reference override next changes and fires a callback at that
 * moment. Init must run first: it parses the schedule, stores the callback and computes the
 * nearest boundary. Until then Update does nothing. Update polls server time outside gameplay,
 * invokes the callback once that time is reached, then searches for the next boundary.
 */
using System;
using System.IO;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Reference;

namespace Services
{
	public class Overrides : Service
	{
		private DateTime _nearestOverrideChangeTime;
		private bool _waitingForOverrideChange;
		private Action _onOverrideChanged;
		public readonly TimeSpan Delta = new TimeSpan(0, 0, 1);

		public Overrides()
		{
		}

		public void Init(byte[] referenceOverride, Action onOverrideChanged)
		{
			Env.play.reference.ParsePatchingSchedule(new MemoryStream(referenceOverride));
			_onOverrideChanged = onOverrideChanged;
			FindNearestOverrideChangeTime();
		}

		public void FindNearestOverrideChangeTime()
		{
			_waitingForOverrideChange = false;
			_nearestOverrideChangeTime = DateTime.MaxValue;

			DateTime now = Env.serverTime.UtcNow;
			foreach (PatchingSchedule<Patch>.Patch<Patch> timingsPatch in Env.play.reference.patchingSchedule.patches)
			{
				foreach (Timing timing in timingsPatch.timings)
				{
					TimeRange closeRange = timing.GetCloseRange(now);
					if (closeRange == null)
						continue;
					// If the range has already started, its end is the next change. For a range of
					// 10:00–12:00 checked at 11:00, the time is 12:00, stored as 12:00:01 after
					// Delta.
					DateTime time = closeRange.start;
					if (time < now)
						time = closeRange.end;
					if (time < _nearestOverrideChangeTime)
						_nearestOverrideChangeTime = time;
					if (!_waitingForOverrideChange)
						_waitingForOverrideChange = true;
				}
			}

			// The one-second Delta makes the callback fire just after the boundary, not exactly on
			// it.
			if (_waitingForOverrideChange)
				_nearestOverrideChangeTime += Delta;
		}

		public override void Update()
		{
			// Returning before base.Update postpones override changes until gameplay is inactive.
			if (GameplayController.isGameplayActive)
				return;

			base.Update();

			if (!_waitingForOverrideChange)
				return;

			if (Env.serverTime.UtcNow >= _nearestOverrideChangeTime)
			{
				LangUtils.InvokeEvent(_onOverrideChanged);
				FindNearestOverrideChangeTime();
			}
		}
	}
}

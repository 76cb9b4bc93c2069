using System;
using UnityEngine;

namespace Services
{
	/// <summary>
	/// Server clock: the last time the server sent plus the real time elapsed since. Until the first
	/// server time arrives it runs from the device clock and HasValidServerTime
	/// (EnvFlags.HasValidServerTime) is false.
	/// </summary>
	public class ServerTime : Service
	{
		private DateTime _syncedTime;
		private float _syncedAt;

		public ServerTime()
		{
			Sync(DateTime.UtcNow);
		}

		public bool HasValidServerTime
		{
			get
			{
				return Env.flags.Has(EnvFlags.HasValidServerTime);
			}
		}

		public DateTime UtcNow
		{
			get
			{
				return _syncedTime.AddSeconds(Time.realtimeSinceStartup - _syncedAt);
			}
		}

		/// <summary>
		/// The same estimate, read where the server time may be stale (after a pause).
		/// </summary>
		public DateTime ApproximatelyUtcNow
		{
			get
			{
				return UtcNow;
			}
		}

		public void UpdateServerTime(DateTime serverTime)
		{
			Sync(serverTime);
			Env.flags.Set(EnvFlags.HasValidServerTime);
		}

		private void Sync(DateTime time)
		{
			_syncedTime = time;
			_syncedAt = Time.realtimeSinceStartup;
		}
	}
}

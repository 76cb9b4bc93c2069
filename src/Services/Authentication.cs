using System;
using UnityEngine;

namespace Services
{
	/// <summary>
	/// Asks the back end to authenticate the player and finishes with one of three outcomes:
	/// accepted, refused, or no answer within TimeoutSeconds of real time.
	/// </summary>
	public class Authentication : GameAction
	{
		public const float TimeoutSeconds = 30f;

		private readonly Action _onSucceed;
		private readonly Action _onFail;
		private readonly Action _onTimeout;
		private float _deadline;

		public Authentication(Action onSucceed, Action onFail, Action onTimeout)
		{
			_onSucceed = onSucceed;
			_onFail = onFail;
			_onTimeout = onTimeout;
		}

		protected override void OnStart()
		{
			_deadline = Time.realtimeSinceStartup + TimeoutSeconds;
			Env.telbeto.AttemptAuthentication(OnResult, TimeoutSeconds);
		}

		protected override void OnUpdate()
		{
			if (Time.realtimeSinceStartup >= _deadline)
			{
				Finish();
				_onTimeout.InvokeEvent();
			}
		}

		private void OnResult(bool accepted)
		{
			// An answer after the time-out or after Terminate is ignored.
			if (IsDone)
			{
				return;
			}
			Finish();
			if (accepted)
			{
				_onSucceed.InvokeEvent();
			}
			else
			{
				_onFail.InvokeEvent();
			}
		}
	}
}

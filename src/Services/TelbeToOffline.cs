/*
 * Offline TelbeTo: initialization and Update do nothing, authentication always reports success,
 * and server messages return null; leaderboard calls and Connect keep the base behaviour.
 */
using UnityEngine;
using System;
using zenmetor.Telbeto;

namespace Services
{
	public class TelbeToOffline : TelbeTo
	{
	#region ----- Initialization/Authentication/Connection -----

		public override void Initialize(string cgsServerCode, string gameCode)
		{
		}
		
		public override void AttemptAuthentication(Action<bool> Handle_AuthenticationResult, float timeout)
		{
			LangUtils.InvokeEvent(Handle_AuthenticationResult, true);
		}

	#endregion

		public override void Update()
		{
		}

		public override CustomGameServerMessageMessage SendCGSMessage(string requestBody, float timeOut)
		{
			return null;
		}
	}

}

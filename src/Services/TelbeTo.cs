/*
 * Connects the game to the Telbeto networking client and keeps it connected. Initialize registers
 * log, disconnect, exception and heartbeat handlers. Connect opens or drops the client connection
 * and starts a delayed authentication sequence whose success sets the CONNECTION_ESTABLISHED flag.
 * A disconnect calls Connect again, while an exception or a failed or timed-out authentication
 * calls Restart, which reinitializes from Env.ids before connecting. Update pumps the client with
 * Think while the service runs, and ResetUser pumps it itself in a blocking loop while deleting
 * the player's attributes.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using zenmetor.Telbeto;

namespace Services
{
	/// <summary>
	/// Wraps the Telbeto client: login, reconnect on disconnect or exception, leaderboards, server
	/// messages and user reset.
	/// </summary>
	public class TelbeTo : Service
	{
		#region ----- Fields and Properties -----

		/// <summary>
		/// PlayerPrefs key set to "True" after the first successful authentication; only whether it
		/// is non-empty is checked.
		/// </summary>
		public const string TELBETO_REGISTER_KEY = "TelbeTo.Registered";

		[Flags]
		public enum State
		{
			CONNECTION_ESTABLISHED = 1,
		}
		
		/// <summary>
		/// Set by a successful authentication; cleared by Connect and by any failed or timed-out
		/// authentication.
		/// </summary>
		public FlagsWrapper<State> state = new FlagsWrapper<State>();

		/// <summary>
		/// Real-time seconds, used only by ResetUser's wait loop.
		/// </summary>
		private const float timeoutS = 5f;

		/// <summary>
		/// Raised before the automatic reconnect in Handle_TelbetoDisconnect.
		/// </summary>
		public System.Action OnTelbeToDisconnect;
		public System.Action<System.Exception, List<StackFrame>> OnTelbeToException;
		public DateTime? lastHeartBeatTime {get; private set;}
		
		/// <summary>
		/// Stored by Initialize and passed with every SendCGSMessage.
		/// </summary>
		private string cgsServerCode;
		/// <summary>
		/// The pending authentication sequence, or null when none is running; each outcome callback
		/// clears it.
		/// </summary>
		private ActionSequence authenticationOpp;
		/// <summary>
		/// Wait flag for ResetUser, set by whichever of its callbacks answers first.
		/// </summary>
		private bool haveAnswer;
		
		#endregion


	#region ----- Initialization/Authentication/Connection -----

		public virtual void Initialize(string cgsServerCode, string gameCode)
		{
			GlobalLogger.Info("CK3 NETWORK: Using Zenmetor.CGS id = " + cgsServerCode);
			GlobalLogger.Info("CK3 NETWORK: Using Zenmetor.GameCode = " + gameCode);
			this.cgsServerCode = cgsServerCode;
			
			//--- Set this before calling InitTelbeto.
			Telbeto.Instance.loginType = LoginType.NONE;
			
			Telbeto.Instance.InitTelbeto(
				gameCode,
				null,
				Handle_TelbetoLogMessage,
				Handle_TelbetoDisconnect,
				Handle_TelbetoException,
				Env.ids.telbeToEndPoint
				);

			// Records the server time from each heartbeat; stays null until the first one arrives.
			// Removed first, so a restart does not add it again.
			TelbetoClient.Instance.OnUtcHeartbeat -= Handle_TelbetoHeartbeat;
			TelbetoClient.Instance.OnUtcHeartbeat += Handle_TelbetoHeartbeat;
		}

		private void Handle_TelbetoHeartbeat(DateTime currentTime)
		{
			lastHeartBeatTime = currentTime;
		}
		
		/// <summary>
		/// The result reaches the handler in one of two ways. It comes through the Login callback
		/// while login is in progress, or is invoked at once with true for ALREADY_LOGGED_IN and
		/// false for ERROR. For any other state, nothing here calls it.
		/// </summary>
		public virtual void AttemptAuthentication(Action<bool> Handle_AuthenticationResult, float timeout)
		{
			LoginState loginState = Telbeto.Instance.Login(delegate(bool result) {
				LangUtils.InvokeEvent(Handle_AuthenticationResult, result);
			});

			Logger.Info("AUTHENTICATING REQUEST. STATE: " + loginState.ToString());
			switch (loginState)
			{
				case LoginState.LOGIN_IN_PROGRESS:
					// Wait for delegate, provided at Telbeto.Login, to get called
					break;
				case LoginState.ALREADY_LOGGED_IN:
					LangUtils.InvokeEvent(Handle_AuthenticationResult, true);
					break;
				case LoginState.ERROR:
					LangUtils.InvokeEvent(Handle_AuthenticationResult, false);
					break;
				default:
					break;
			}
		}


		/// <summary>
		/// Levels other than these four are dropped.
		/// </summary>
		private void Handle_TelbetoLogMessage(string messageText, LogLevel logLevel, int systemId)
		{
			switch(logLevel)
			{
				case LogLevel.LOG_LEVEL_DEBUG:
					Logger.Debug("CK3 TELBETO: " + messageText); break;
				case LogLevel.LOG_LEVEL_ERROR:
					Logger.Error("CK3 TELBETO: " + messageText); break;
				case LogLevel.LOG_LEVEL_WARN:
					Logger.Warn("CK3 TELBETO: " + messageText); break;
				case LogLevel.LOG_LEVEL_INFO:
					Logger.Info("CK3 TELBETO: " + messageText); break;
			}
		}
		
		/// <summary>
		/// The two multi-login descriptions open one conflict popup, guarded by a flag this class
		/// sets but never clears. Which popup appears depends on isGameLoaded. Every disconnect,
		/// conflict or not, then raises OnTelbeToDisconnect and calls Connect without
		/// reinitializing.
		/// </summary>
		private void Handle_TelbetoDisconnect(DisconnectReason reason, string description)
		{
			
			// Check for user multi login error, Android only
			if(description.Contains("Player is already logged in. Closing") ||
			   description.Contains("Player is already present in system."))
			{
				if(!CustomAndroidUtils.networkSignInErrorPopupShowing)
				{
					UnityEngine.Debug.LogError("DDD: TelbeTo.Handle_TelbetoDisconnect -> "+description);
					
					// UI Dialog confirmation on how to resolve user already signed in
					if(CustomAndroidUtils.isGameLoaded)
						Zenmetor.ContractKiller3.StandardDialog.CreateOK("User Already Signed In", "User is already signed in from a different device.",
	                                    ASocial_Wrapper.Instance.AndroidGameServices.UserAlreadySignedInResolution);
					else
						Zenmetor.ContractKiller3.EnvComponent.Instance.UserAccountConflictPopup();
					
					CustomAndroidUtils.networkSignInErrorPopupShowing = true;
				}
			}
			
			Logger.Error("CK3 TELBETO DISCONNECTED: " + reason.ToString() + ", description = " + description);
			LangUtils.InvokeEvent(OnTelbeToDisconnect);
			Connect();
		}
		
		private void Handle_TelbetoException(Exception ex, List<StackFrame> stackFrames)
		{
			Logger.Error("CK3 TELBETO EXCEPTION: " + ex.Message +
			             ", stackFrames=" + stackFrames.JoinToString(sf => sf.ToString()));
			LangUtils.InvokeEvent(OnTelbeToException, ex, stackFrames);
			// An exception does a full Restart, reinitializing Telbeto before connecting.
			ReConnect();
		}

	#endregion

		
		public override void Update()
		{
			base.Update();

			// Telbeto is pumped only while the service is running.
			if(srvState == SrvState.Running)
			{
				Telbeto.Instance.Think();
			}
		}
		
		
		/// <summary>
		/// A timeOut of 0 uses the netflow default for TelbeToCGSMessage; any other value, such as
		/// 3, is passed through. The response callback is empty, so the caller works with the
		/// returned message object.
		/// </summary>
		public virtual CustomGameServerMessageMessage SendCGSMessage(string requestBody, float timeOut)
		{
			Logger.Info("SendCGSMessage. Request: {0}", requestBody);
			
			return Telbeto.Instance.CustomGameServerMessage(
				requestBody,
				cgsServerCode,
				(msg) => {},
				timeOut == 0 ? Env.netflow.GetOperationTimeout(OperationCode.TelbeToCGSMessage) : timeOut
			);
		}

		public virtual void GetLeaderboardEntriesByRankRange(string leaderboardTelbeToId, long from, long to, Action<GetLeaderboardEntriesByRankRangeMessage> onResponse)
		{
			Telbeto.Instance.GetLeaderboardEntriesByRankRange(
				leaderboardTelbeToId,
				from,
				to,
				EntityType.PLAYER,
				delegate(GetLeaderboardEntriesByRankRangeMessage msg) {
					LangUtils.InvokeEvent(onResponse, msg);
				},
				Env.netflow.GetOperationTimeout(OperationCode.TelbeToLBEntriesByRankRange)
			);
		}

		/// <summary>
		/// Reads the player id at call time from playerInfo.
		/// </summary>
		public virtual void GetLeaderboardPlayerEntry(string leaderboardTelbeToId, Action<GetLeaderboardEntriesMessage> onResponse)
		{
			Telbeto.Instance.GetLeaderboardEntries(
				leaderboardTelbeToId,
				new List<string>() {Telbeto.Instance.playerInfo.playerId},
				EntityType.PLAYER,
				delegate(zenmetor.Telbeto.GetLeaderboardEntriesMessage msg) {
					LangUtils.InvokeEvent(onResponse, msg);
				},
				Env.netflow.GetOperationTimeout(OperationCode.TelbeToLBPlayerEntry)
			);
		}

		/// <summary>
		/// Unlike the other leaderboard calls, no timeout is passed here.
		/// </summary>
		public virtual void SetLeaderboardPlayerEntry(string leaderboardTelbeToId, long score, Action<SetLeaderboardEntryMessage> onResponse)
		{
			Telbeto.Instance.SetLeaderboardEntry(
				new LeaderboardEntry(leaderboardTelbeToId, Telbeto.Instance.playerInfo.playerId, score),
				delegate (SetLeaderboardEntryMessage msg) {
					LangUtils.InvokeEvent(onResponse, msg);
				}
			);
		}
		
		/// <summary>
		/// Only one sequence runs at a time, because a pending one is terminated first. Each
		/// attempt waits 1 s of real time before authenticating. Success marks the connection,
		/// registers, and resets the network watchdog. Failure or timeout clears the flag and
		/// restarts, so repeated failures loop through Restart, Connect and Authenticate with at
		/// least 1 s between attempts.
		/// </summary>
		private void Authenticate()
		{
			if (authenticationOpp != null)
			{
				Logger.Error("CK3 TELBETO TERMINATING PREVIOUS AUTHENTICATION FLOW.");
				authenticationOpp.Terminate();
			}
			
			authenticationOpp = new ActionSequence(
				new ActionDelayRealtimeSec(1f),
				new Authentication(
					delegate 
					{
						Logger.Info("CK3 TELBETO SUCCESS AUTHENTICATION.");
						state.Set(State.CONNECTION_ESTABLISHED);
						RegisterIfNotYet();
						Env.networkWatchdog.Reset();
						authenticationOpp = null;
					},
					delegate
					{
						Logger.Info("CK3 TELBETO FAIL AUTHENTICATION.");
						this.state.Reset(State.CONNECTION_ESTABLISHED);
						authenticationOpp = null;
						ReConnect();
					},
					delegate
					{
						Logger.Info("CK3 TELBETO FAIL AUTHENTICATION BY TIMEOUT.");
						this.state.Reset(State.CONNECTION_ESTABLISHED);
						authenticationOpp = null;
						ReConnect();
					}
				)
			);
			authenticationOpp.Start();
		}

		private void RegisterIfNotYet()
		{
			var reg = PlayerPrefs.GetString(TELBETO_REGISTER_KEY, string.Empty);
			if(reg == string.Empty)
			{
				PlayerPrefs.SetString(TELBETO_REGISTER_KEY, "True");
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// The flag is cleared before anything else. If the client already reports a connection it
		/// is disconnected rather than connected, and authentication starts in both cases.
		/// </summary>
		public void Connect()
		{
			state.Reset(State.CONNECTION_ESTABLISHED);
			
			if(!TelbetoClient.Instance.IsConnected())
				TelbetoClient.Instance.Connect();
			else
				TelbetoClient.Instance.Disconnect();
			
			Authenticate();
		}

		public void ReConnect()
		{
			Restart();
		}
		
		public bool IsConnectionEstablished()
		{
			return state.Has(State.CONNECTION_ESTABLISHED);
		}

		/// <summary>
		/// Always uses the codes from Env.ids, replacing whatever an earlier Initialize call
		/// received.
		/// </summary>
		public void Restart()
		{
			Initialize(Env.ids.cgsCode, Env.ids.gameCode);
			Connect();
		}
		
	#region ---- Reset
		
		private void Log(string message)
		{
			Logger.Info("CK3 TELBETO: " + message);
		}
		
		/// <summary>
		/// Any response ends ResetUser's wait, whether or not the deletion succeeded.
		/// </summary>
		private void ResetTelbetoUser()
		{
			Telbeto.Instance.DeleteAllAttributes(
				Telbeto.Instance.playerInfo.playerId,
				delegate(DeleteAllAttributesMessage deleteAllAttributesMessage)
				{
					haveAnswer = true;
					Log("Response succeeded: " + deleteAllAttributesMessage.succeeded);
				}
			);
		}
		
		/// <summary>
		/// Blocks the calling thread, pumping Telbeto, until any callback sets haveAnswer or timeoutS
		/// (5 s) passes.
		/// </summary>
		public virtual void ResetUser()
		{
			Log("Starting");
			haveAnswer = false;
			float timeStarted = Time.realtimeSinceStartup;
			
			// NONE is what Initialize sets before InitTelbeto, so this branch runs its own init and
			// login with handlers that end the wait on any error.
			if (Telbeto.Instance.loginType == LoginType.NONE)
			{
				Telbeto.Instance.InitTelbeto(
					Env.ids.gameCode,
					null,
					delegate(string messageText, LogLevel logLevel, int systemId)
					{
						if (logLevel == LogLevel.LOG_LEVEL_ERROR)
						{
							Log(messageText);
							haveAnswer = true;
						}
					},
					delegate(DisconnectReason reason, string description)
					{
						Log("Disconnected: " + reason.ToString() + ", description = " + description);
						haveAnswer = true;
					},
					delegate(Exception exception, List<StackFrame> stackTrace)
					{
						System.Text.StringBuilder sb = new System.Text.StringBuilder();
						foreach(StackFrame stackFrame in stackTrace)
						{
							sb.AppendLine(stackFrame.ToString());
						}
						Log("Network error: " + exception.Message + ", stackTrace: " + sb.ToString());
						haveAnswer = true;
					},
					Env.ids.telbeToEndPoint
				);

				Telbeto.Instance.Login(delegate(bool success)
				{
					if (!success)
					{
						Log("Auth error");
						haveAnswer = true;
					}
					else
					{
						ResetTelbetoUser();
					}
				});
			}
			else
			{
				ResetTelbetoUser();
			}
			
			// Spins on the calling thread; with no answer it stops once 5 s or more of real time
			// has passed.
			while (!haveAnswer)
			{
				Telbeto.Instance.Think();
				if (Time.realtimeSinceStartup - timeStarted >= timeoutS)
				{
					Log("Timeout");
					break;
				}
			}
		}
		
	#endregion ---- Reset

		public void Shutdown()
		{
			Telbeto.Instance.Disconnect();
		}

		/// <summary>
		/// The framework shutdown disconnects the client first, then runs the base shutdown; the
		/// public Shutdown only disconnects.
		/// </summary>
		public override void ShutDown()
		{
			Shutdown();
			base.ShutDown();
		}

		public class Logger : LoggerSingleton<Logger> { public Logger() { SetLoggerName("GlobalLogger.TelbeTo"); } }
	}

}

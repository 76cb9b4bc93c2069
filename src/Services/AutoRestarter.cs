/*
 * Soft-restarts the app after long inactivity or lost connections, but only once the play state is
 * loaded and the game has started. Thresholds are read from reference data at StartUp. Update runs
 * a network-outage countdown that opens a retry dialog whose action restarts, and it attempts a
 * restart when telbeto reconnects after a disconnect event. Resuming from pause also attempts a
 * restart. Inactivity is measured from the later of the last heartbeat and the last request up to
 * the approximate server time.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Services
{
	public class AutoRestarter : Service
	{
		public AutoRestarter ()
		{
		}
		
		public override void StartUp ()
		{
			base.StartUp ();
			
			_deltaToRestartInMenu = RefUtils.GetFloat( Env.play.reference, "seconds_in_pause_to_restart_menu" );
			_deltaToRestartInGameplay = RefUtils.GetFloat( Env.play.reference, "seconds_in_pause_to_restart_game" );
			_deltaToCheckNetwork = RefUtils.GetFloat( Env.play.reference, "seconds_in_menu_to_restart_popup" );
			
			_noInternetTime = 0.0f;
			_telbetoDisconnected = false;
			
			// ShutDown unsubscribes this handler. It only sets a flag that Update consumes.
			Env.telbeto.OnTelbeToDisconnect += Handle_TelbetoDisconnect;
		}
		
		public override void ShutDown ()
		{
			base.ShutDown ();
			
			Env.telbeto.OnTelbeToDisconnect -= Handle_TelbetoDisconnect;
		}
		
		private void Handle_TelbetoDisconnect()
		{
			_telbetoDisconnected = true;
		}
		
		public override void Update ()
		{
			// Before the game is running, both triggers are cleared, so outages or disconnects
			// seen during loading never cause a restart later.
			if( !Env.flags.Has( EnvFlags.PlayStateLoaded ) || !Env.flags.Has( EnvFlags.GameStarted ) )
			{
				_noInternetTime = 0.0f;
				_telbetoDisconnected = false;
				return;
			}
			
			// With a threshold of 10 and frame deltas of 0.5, the error dialog opens on the
			// twentieth frame after the countdown starts.
			if( _noInternetTime > 0.0f )
			{
				_noInternetTime -= Env.realTime.Delta;
				if( _noInternetTime <= 0.0f )
				{
					_noInternetTime = 0.0f;
					
					NetworkErrorDesc errorDesc = new NetworkErrorDesc();
					errorDesc.caption = Strings.GetParticularString( "Dialog caption for network error", "NETWORK ERROR" );
					errorDesc.message = Strings.GetParticularString( "Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN" );
					errorDesc.dialogType = ErrorDialogType.Retry;					
					Env.networkWatchdog.ErrorDispatch( errorDesc, Restart );
				}
			}
			
			// Coming back online cancels the countdown. The countdown starts only while offline
			// outside gameplay, and it is not restarted while already running.
			if( Zenmetor.Platform.Networking.connectionStatus != Zenmetor.Platform.Networking.InternetConnectionStatus.Offline )
			{
				_noInternetTime = 0.0f;
			}
			else if( _noInternetTime <= 0.0f && !GameplayController.Present )
			{
				_noInternetTime = _deltaToCheckNetwork;
			}
			
			// A restart is attempted only after the connection is back, and still only if the
			// inactivity exceeds the threshold.
			if( _telbetoDisconnected && Env.telbeto.IsConnectionEstablished() )
			{
				_telbetoDisconnected = false;
				TryRestartApp();
			}
		}

		public override void OnApplicationPause(bool pause)
		{
			if( !pause )
			{
				TryRestartApp();
			}
		}

		private void TryRestartApp()
		{
			// For example, 30 inactive seconds against a menu threshold of 20 restarts the app,
			// but against a gameplay threshold of 60 it does not.
			float deltaToRestart = GameplayController.Present ? _deltaToRestartInGameplay : _deltaToRestartInMenu;
			if( Env.flags.Has( EnvFlags.PlayStateLoaded ) && Env.flags.Has( EnvFlags.GameStarted ) && GetNotActiveTime() > deltaToRestart )
			{
				Restart();
			}
		}
		
		private void Restart()
		{
			Env.SoftRestart();
		}

		private float GetNotActiveTime()
		{
			System.DateTime lastTime = ( Env.telbeto.lastHeartBeatTime.HasValue && Env.telbeto.lastHeartBeatTime.Value > Env.play.rules.gameState.lastRequestTime ) ? Env.telbeto.lastHeartBeatTime.Value : Env.play.rules.gameState.lastRequestTime;
			
			AppLogger.Warn("ApproximatelyServerTime = " + Env.serverTime.ApproximatelyUtcNow + " LastRequestTime = " + Env.play.rules.gameState.lastRequestTime + " LastHeartBeatTime = " + (Env.telbeto.lastHeartBeatTime.HasValue ? Env.telbeto.lastHeartBeatTime.Value.ToString () : "no value"));
			
			return (float)(Env.serverTime.ApproximatelyUtcNow - lastTime).TotalSeconds;
		}
		
		private float _deltaToRestartInMenu;
		private float _deltaToRestartInGameplay;
		private float _deltaToCheckNetwork;
		private float _noInternetTime;
		private bool _telbetoDisconnected;
	}
}

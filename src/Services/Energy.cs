/*
 * Tracks the countdown to the next energy restore while outside gameplay. The restore moment is
 * the player's last energy spend or restore plus an interval from reference data, and it is
 * recomputed whenever MessageEnergyChanged arrives. Each Update that is not skipped broadcasts the
 * remaining whole seconds when they change. Once the restore moment has passed, Update sends
 * MessageEnergyChanged with energy parameters computed for now, and that message in turn refreshes
 * the restore moment.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using System.Linq;
using UnityEngine;

namespace Services
{
	public class Energy : Service, Zenmetor.Message.ISubscriber, MessageEnergyChanged.ISubscriber
	{
		public int SecondsBeforeRestoring
		{
			get
			{
				return _secondsLeftBeforeRestoring;
			}
		}

		public bool Full
		{
			get
			{
				return Env.play.rules.gameState.PlayerData.EnergyBars >= _energyBarsMaxCount;
			}
		}

		public Energy ()
		{
		}
		
		public override void StartUp ()
		{
			base.StartUp ();
						
			GameMessenger.Get<MessageEnergyChanged>().Subscribe( this );
			
			_energyBarsMaxCount = RefUtils.GetInt( Env.play.reference, "energy_max_bars" );
			// The interval is in seconds, so 300 gives a five-minute restore step.
			_restoreTimeSpan = new TimeSpan( 0, 0, RefUtils.GetInt( Env.play.reference, "energy_restore_time" ) ); 
			
			_energyRestoreTime = Env.play.rules.gameState.PlayerData.LastEnergyWaistOrRestore + _restoreTimeSpan;
		}
		
		public override void ShutDown ()
		{
			GameMessenger.Get<MessageEnergyChanged>().Unsubscribe( this );
			base.ShutDown ();
		}
		
		public override void Update ()
		{
            if( GameplayController.isGameplayActive )
            {
                return;
            }

			base.Update ();
			if( !SkipUpdate() )
			{
				UpdateSeconds();
				CheckForEnergyUpdate();
			}
		}
		
		public void OnEnergyChanged( int amount )
		{
			_energyRestoreTime = Env.play.rules.gameState.PlayerData.LastEnergyWaistOrRestore + _restoreTimeSpan;
		}
		
		/// <summary>
		/// Updates wait until the play state is loaded, no tutorial is active, energy is below the
		/// maximum, server time is valid and no gameplay controller is present.
		/// </summary>
		private bool SkipUpdate()
		{
			if( !Env.flags.Has( EnvFlags.PlayStateLoaded ) )
			{
				return true;
			}

			if( Env.tutorial != null )
			{
				return true;
			}
			
			if( Full )
			{
				return true;
			}

			if( !Env.serverTime.HasValidServerTime )
			{
				return true;
			}

			if( GameplayController.Present )
			{
				return true;
			}

			return false;
		}
		
		private void UpdateSeconds()
		{
			// The value is truncated toward zero and clamped at 0, so 12.7 seconds left reports 12
			// and an overdue time reports 0.
			int secondsBeforeRestoring = (int)(_energyRestoreTime - Env.serverTime.UtcNow).TotalSeconds;
			secondsBeforeRestoring = UnityEngine.Mathf.Max( 0, secondsBeforeRestoring );
			// A message is sent only when the value changes, so at most about one is sent per
			// second.
			if( secondsBeforeRestoring != _secondsLeftBeforeRestoring )
			{
				_secondsLeftBeforeRestoring = secondsBeforeRestoring;
				GameMessenger.Get<MessageEnergyRestoreTimeRemaining>().Send( secondsBeforeRestoring );
			}
		}

		private void CheckForEnergyUpdate()
		{
			// This check repeats on every Update until the returned change message moves the
			// restore time forward.
			if( Env.serverTime.UtcNow >= _energyRestoreTime )
			{
				// sending energy update message, we shlould get message back about changes
				GameMessenger.Get<MessageEnergyChanged>().Send( Env.play.rules.GetEnergyParamsByTime( Env.serverTime.UtcNow ) );
			}
		}

		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName( "GlobalLogger.Energy" );
			}
		}
		
		private int							_energyBarsMaxCount;
		private TimeSpan 					_restoreTimeSpan;
		private DateTime 					_energyRestoreTime;
		private int 						_secondsLeftBeforeRestoring;
	}
}

/*
 * Keeps the list of active leaderboards and refreshes it from the server. SyncIfNeeded also runs
 * on every Update with no callback. It syncs when forced or when the earliest leaderboard end has
 * passed, but not within a minute of the last sync or while a sync is in flight; otherwise it
 * completes at once. The earliest end also bounds the current PvP event, which GetCurrentEvent
 * returns only when online, outside the tutorial and before that end. Init must run before any
 * sync completes.
 */
using System.Collections.Generic;
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using UnityEngine;

namespace Services
{
	public class Leaderboards : Service
	{
		public Leaderboards ()
		{
		}

		public void Init()
		{
			_message = GameMessenger.Get<MessageLeaderboardsUpdated>();
			_syncingInProcess = false;
		}

		public void SyncIfNeeded( Action onComplete, bool forced = false )
		{
			var lastSyncTime = Env.play.rules.gameState.PlayerData.LastLeaderboardSync;

			// sync leaderboards once per minute
			if( _syncingInProcess || DateTime.UtcNow < lastSyncTime.AddMinutes( 1 ) )
			{	
				// When the sync is skipped, callers get their callback immediately.
				onComplete.InvokeEvent();
				return;
			}
			
			bool invokeEvent = true;
			
			if( forced )
			{
				SyncLeaderboards( onComplete );
				invokeEvent = false;
			}
			else
			{
				// With no leaderboards known yet, a call that is not forced never syncs.
				if( _activeLeaderboards != null && _activeLeaderboards.Count > 0)
				{
					var firstEnd = GetFirstEnd();
					
					// refresh leaders list if needed
					if( firstEnd != null && firstEnd < Env.serverTime.UtcNow )
					{
						SyncLeaderboards( onComplete );
						invokeEvent = false;
					}
				}
			}

			if( invokeEvent )
			{
				onComplete.InvokeEvent();
			}
		}
		
		public List<LeaderboardInfo> GetActiveLeaderboards()
		{
			return _activeLeaderboards;
		}

		public override void Update()
		{
			SyncIfNeeded( null, false );
		}

		public DateTime? GetFirstEnd()
		{
			if( _activeLeaderboards == null ) return null;
			DateTime? firstEnd = new DateTime?();
			foreach( var leaderboard in _activeLeaderboards )
			{
				if( leaderboard == null ) continue;
				
				// Takes the minimum end and skips null entries, so ends at 12:00 and 10:00 give
				// 10:00. An empty list returns null.
				if( firstEnd == null || leaderboard.end < firstEnd.Value )
				{
					firstEnd = leaderboard.end;
				}
			}
			return firstEnd;
		}
		
		public DateTime? GetCurrentEventEndTime()
		{
			return GetFirstEnd();
		}

		public PVPEventRef GetCurrentEvent()
		{
			if( !Env.props.Online )
				return null;
			
			if( Env.tutorial != null )
			{
				return null;
			}
			
			string currentEventName = Env.play.rules.gameState.PlayerData.CurrentEventName;
			if( string.IsNullOrEmpty( currentEventName ) )
			{
				return null;
			}
			
			DateTime? eventEndTime = GetCurrentEventEndTime();
			if( eventEndTime == null || eventEndTime < Env.serverTime.UtcNow )
			{
				return null;
			}
			
			return Env.play.reference.Get<PVPEventRef>( currentEventName );	
		}

		
		public void UpdateLeaderboards( List<LeaderboardInfo> activeLeaderboards )
		{
			
			ASocial_Wrapper.Instance.AndroidGameServices.UpdateLeaderboardProgress("CONTRACTKILLER3_BOARD_LIFETIME",Env.play.rules.gameState.pvpWinPoints);
			 _activeLeaderboards = activeLeaderboards;
			_message.Send();
			
			// Clearing the flag here allows syncing again. Until this callback runs, every
			// SyncIfNeeded call completes without syncing.
			_syncingInProcess = false;
		}

		private void SyncLeaderboards( Action onComplete )
		{
			// The list is stored and broadcast before the caller's callback runs.
			SyncLeaderboards( delegate(List<LeaderboardInfo> l) 
			{ 
			    UpdateLeaderboards(l); 
			    onComplete.InvokeEvent(); 
			} );
		}

		private void SyncLeaderboards( Action<List<LeaderboardInfo>> onComplete )
		{
			_syncingInProcess = true;
			
			Env.play.SyncLeaderboards( onComplete );
		}
		
		private List<LeaderboardInfo> _activeLeaderboards;
		private MessageLeaderboardsUpdated _message;
		private bool _syncingInProcess;
	}
}

/*
 * Shows at most one network error dialog at a time and chooses what its button does. Retry and
 * First dialogs turn into Restart once the retry count reaches the maximum. Each pressed retry
 * increments the count, and Reset clears it. Every response clears the active dialog before it
 * retries, restarts, closes the operation or opens the update link.
 */
using System;
using Zenmetor.ContractKiller3;

namespace Services
{
	public class NetworkWatchdog : Service
	{
		public NetworkWatchdog ()
		{
		}

		public void ErrorDispatch( NetworkErrorDesc description )
		{
			ErrorDispatch( description, null );
		}

		public void ErrorDispatch( NetworkErrorDesc description, Action specialAction )
		{			
			// While a dialog is showing, further errors are dropped, including their special
			// action.
			if( _activeDialog != null )
			{
				return;
			}
			
			if( description.dialogType == ErrorDialogType.Retry || description.dialogType == ErrorDialogType.First )
			{
				// With the default maximum of 2, Retry dialogs show as Retry until two retries
				// have been pressed, and the next one shows Restart.
				if( _attemptsCount > _maxRetryCount - 1 )
				{
					GlobalLogger.Info( "ERROR DIALOG. MORE THAN 2 RETRY. SET ERROR DIALOG TYPE TO RESTART." );
					description.dialogType = ErrorDialogType.Restart;
				}
			}
			
			Action responceOnError = GetErrorResponceAction( description.dialogType, description.printoutUI );
			if( specialAction != null )
			{
				// A special action replaces the type's default response entirely. It only clears
				// the dialog and then runs the caller's action, so no retry is counted.
				responceOnError = delegate()
				{
					_activeDialog = null;
				};
				responceOnError += specialAction;
			}

			if( string.IsNullOrEmpty( description.printoutUI ) )
			{
				_activeDialog = NetworkErrorDialog.Create( description.caption, description.message, description.dialogType, responceOnError );
			}
			else
			{
				_activeDialog = NetworkErrorDialog.Create( description.caption, description.message, description.dialogType, responceOnError, description.printoutUI );
			}
		}

		public void Reset()
		{
			_attemptsCount = 0;
		}
		
		public void ClearDialogs()
		{
			if( _activeDialog != null )
			{
				_activeDialog.Destroy();
				_activeDialog = null;
			}
		}

		public void SetMaxRetryCount( int count )
		{
			// Zero or negative counts are ignored, which keeps the previous maximum.
			if( count > 0 )
			{
				_maxRetryCount = count;
			}
		}

		private Action GetErrorResponceAction( ErrorDialogType errorType, string printout )
		{
			Action retryNetworkOperation = delegate()
			{
				_activeDialog = null;
				GlobalLogger.Info( "ERROR DIALOG ACTION. NETWORK OPERATION RETRY: " + printout );
				Env.netflow.Retry();
				++_attemptsCount;
			};
			
			Action gameRestart = delegate()
			{
				_activeDialog = null;
				GlobalLogger.Info( "ERROR DIALOG ACTION. CLIENT RESTARTED BY USER DUE TO ERROR IN OPERATION: " + printout );
				Env.Restart();
			};
			
			Action closeNetworkOperation = delegate()
			{
				_activeDialog = null;
				GlobalLogger.Info( "ERROR DIALOG ACTION. NETWORK OPERATION CLOSED BY USER: " + printout );
				Env.netflow.Close();
			};
			
			Action updateAppAction = delegate()
			{
				_activeDialog = null;
				GlobalLogger.Info( "ERROR DIALOG ACTION. USER CHOSED TO UPDATE CLIENT: " + printout );
				UnityEngine.Application.OpenURL( ForcedUpdate.GetUpdateURL() );
			};

			// Types not listed, such as First, fall back to restarting the game.
			Action resultAction = gameRestart;
			switch( errorType )
			{
			case ErrorDialogType.Retry:    resultAction = retryNetworkOperation; break;
			case ErrorDialogType.Restart:  resultAction = gameRestart;			 break;
			case ErrorDialogType.RetryOrClose: resultAction = retryNetworkOperation; break;
			case ErrorDialogType.Close:        resultAction = closeNetworkOperation; break;
			case ErrorDialogType.Update:       resultAction = updateAppAction;	 break;
			}
			
			return resultAction;	
		}

		private int					_attemptsCount;
		private int					_maxRetryCount				= 2;
		private NetworkErrorDialog	_activeDialog;
	}
}

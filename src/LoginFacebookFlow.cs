/*
 * Logs a player in, or registers them, with Facebook credentials against the Telbeto service and
 * reports the result through one stored callback. LoginFacebookPlayer and RegisterFacebookPlayer
 * set the registering flag and store the delegate. If the FacebookWrapper already reports
 * COMPLETE, they connect straight away; otherwise facebook.Login hands control to
 * OnFacebookLoggedIn, which uses the flag to choose the connect callback.
 * OnConnectAuthenticateFacebook or OnConnectRegisterFacebook then sends the Facebook auth and id,
 * and OnAuthenticated or OnRegistered store the login in Telbeto.Instance and PlayerPrefs or
 * record the error. Each failure branch of these callbacks ends by calling the delegate with
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;
using System.Diagnostics;

using zenmetor.Telbeto;
using zenmetor.Telbeto.Internal;

public class LoginFacebookFlow 
{
	public delegate void OnFacebookLoginCompleteDelegate( bool success );
	/// <summary>
	/// Holds only the latest caller's delegate, because each LoginFacebookPlayer or
	/// RegisterFacebookPlayer call replaces it; if two flows overlap, both outcomes reach the later
	/// caller.
	/// </summary>
	public OnFacebookLoginCompleteDelegate onFacebookLoginComplete;
	public float? timeout;
	/// <summary>
	/// Written by the two public entry points and read only when OnFacebookLoggedIn fires, so it
	/// decides whether a finished Facebook login goes on to register or to authenticate. A second
	/// entry call made before that callback changes the choice for the first.
	/// </summary>
	private bool registering;
	/// <summary>
	/// Captured once in the constructor from Telbeto.Instance.facebookWrapper; a wrapper assigned
	/// to the singleton afterwards is not seen by this flow.
	/// </summary>
	private FacebookWrapper facebook;

	public LoginFacebookFlow()
	{
		facebook = Telbeto.Instance.facebookWrapper;
	}

	public string GetFacebookName()
	{
		TelbetoClient.Instance.LogMessage( "[FacebookFlow] Getting Facebook Name: " + facebook.name, LogLevel.LOG_LEVEL_DEBUG );

		return facebook.name;
	}

	/// <summary>
	/// Logs out only from a settled state, COMPLETE or ERROR. In any other state, Logout is not
	/// called and false is returned, so the caller knows nothing happened.
	/// </summary>
	public bool FacebookLogout()
	{
		if ( facebook.status == FacebookStatus.COMPLETE || facebook.status == FacebookStatus.ERROR )
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Logging out of Facebook", LogLevel.LOG_LEVEL_DEBUG );

			facebook.Logout();

			return true;
		}
		else
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] FacebookLogout failed! facebook.status NOT complete or an error occurred.", LogLevel.LOG_LEVEL_DEBUG );

			return false;
		}
	}

	private void TriggerCallersFBLoginDelegate( bool success )
	{
		if ( onFacebookLoginComplete != null ) 
		{
			try 
			{
				onFacebookLoginComplete( success );
			} 
			catch ( Exception ex ) 
			{
				// The report merges the throw site's frames with this call chain, starting from
				// the caller of this method; the exception is swallowed, so the flow's own handler
				// that invoked the delegate finishes normally.
				var outer = new StackTrace( 1, true );
				var inner = new StackTrace( ex, true );
				var frames = inner.GetFrames().ToList();
				frames.AddRange( outer.GetFrames().ToList() );

				TelbetoClient.Instance.OnException( ex, frames );
			}
		}
	}
		
	/// <summary>
	/// Passed to facebook.Login as its completion. On success, it opens the Telbeto connection and
	/// lets registering pick the next step. The log line prints the Facebook id and gameId but a
	/// placeholder instead of the auth token.
	/// </summary>
	public void OnFacebookLoggedIn(bool success)
	{
		TelbetoClient.Instance.LogMessage( "[FacebookFlow] OnFacebookLoggedIn callback called! Success = " + success, LogLevel.LOG_LEVEL_DEBUG );
		if (success)
		{
			TelbetoClient.Instance.LogMessage( "" +
				"[FacebookFlow] Connecting to Edge with FB\n" +
				"[FacebookFlow] player name: " + Telbeto.Instance.playerInfo.playerId + "\n" +
				"[FacebookFlow] auth: <hidden>\n" +
				"[FacebookFlow] id: " + facebook.id + "\n" +
				"[FacebookFlow] gameid: " + Telbeto.Instance.gameId, LogLevel.LOG_LEVEL_DEBUG );

			if ( registering )
			{
				TelbetoClient.Instance.LogMessage( "[FacebookFlow] Registering Facebook credentials.", LogLevel.LOG_LEVEL_DEBUG, LogComponent.LOG_COMPONENT_TELBETO );

				TelbetoImpl.Instance.Connect( OnConnectRegisterFacebook );
			}
			else
			{
				TelbetoClient.Instance.LogMessage( "[FacebookFlow] Authenticating Facebook credentials.", LogLevel.LOG_LEVEL_DEBUG, LogComponent.LOG_COMPONENT_TELBETO );

				TelbetoImpl.Instance.Connect( OnConnectAuthenticateFacebook );
			}
		}
		else
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] OnFacebookLoggedIn Failed!", LogLevel.LOG_LEVEL_DEBUG );

			TriggerCallersFBLoginDelegate ( false );
		}
	}

	/// <summary>
	/// Reply handler for AuthenticateFacebookPlayer. Unlike the email flow, it writes no password
	/// hash; only LastLoginType and the session go to PlayerPrefs.
	/// </summary>
	private void OnAuthenticated(AuthenticateFacebookPlayerMessage afpm)
	{
		TelbetoClient.Instance.LogMessage( "[FacebookFlow] OnAuthenticated called!", LogLevel.LOG_LEVEL_INFO, LogComponent.LOG_COMPONENT_TELBETO );

		if (afpm.succeeded)
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Authenticate Facebook Successful!", LogLevel.LOG_LEVEL_INFO, LogComponent.LOG_COMPONENT_TELBETO );
			Telbeto.Instance.udid = afpm.response.loginId;
			Telbeto.Instance.session = afpm.response.session;
			Telbeto.Instance.playerInfo.playerId = afpm.response.playerInfo.playerId;
			Telbeto.Instance.playerInfo.nickName = afpm.response.playerInfo.nickName;
			Telbeto.Instance.loginType = LoginType.FACEBOOK;

			PlayerPrefs.SetString( "LastLoginType", "Facebook" );
			// A missing session deletes the stored Session key instead of leaving one from an
			// earlier login.
			if ( String.IsNullOrEmpty( afpm.response.session ) )
			{
				if ( PlayerPrefs.HasKey ( "Session" ) )
					PlayerPrefs.DeleteKey ( "Session" );
			}
			else
			{
				PlayerPrefs.SetString( "Session", afpm.response.session );
			}
			PlayerPrefs.Save();

			TriggerCallersFBLoginDelegate( true );
		}
		else
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] OnAuthenticated Failed!", LogLevel.LOG_LEVEL_INFO, LogComponent.LOG_COMPONENT_TELBETO );
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Error Type: " + afpm.response.errorType + "\nDescription: " + afpm.response.description,  LogLevel.LOG_LEVEL_INFO, LogComponent.LOG_COMPONENT_TELBETO );

			// The delegate reports only a bool, so the error code and description are left on
			// Telbeto.Instance for the caller to inspect.
			Telbeto.Instance.loginError = afpm.response.errorType;
			Telbeto.Instance.loginErrorDescription = "AuthenticateFacebookPlayer error: " + afpm.response.description;

			TriggerCallersFBLoginDelegate ( false );
		}
	}

	/// <summary>
	/// Continuation of TelbetoImpl.Connect on the authenticate path; the request reads the udid,
	/// token and id from the wrapper at this moment, not from when the flow started.
	/// </summary>
	private void OnConnectAuthenticateFacebook( bool success )
	{
		if (success)
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Connect success, now Authenticate FB player...", LogLevel.LOG_LEVEL_DEBUG );

	        TelbetoInternal.AuthenticateFacebookPlayer(Telbeto.Instance.udid, facebook.auth, facebook.id, "millardfilmore", Telbeto.Instance.gameId, this.OnAuthenticated, null);
		}
		else
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Connect failed!", LogLevel.LOG_LEVEL_DEBUG );

			// SEND_ERROR is filled in only when no error code is recorded yet, so an error already
			// set on Telbeto.Instance is kept; the caller gets false either way.
			if ( Telbeto.Instance.loginError == ErrorType.NO_ERROR )
			{
				Telbeto.Instance.loginError = ErrorType.SEND_ERROR;
				Telbeto.Instance.loginErrorDescription = "Connection failed prior to Facebook auth";
			}

			TriggerCallersFBLoginDelegate ( false );
		}
	}
		
	/// <summary>
	/// Resets registering before anything else, so a later OnFacebookLoggedIn authenticates rather
	/// than registers.
	/// </summary>
	public void LoginFacebookPlayer(OnFacebookLoginCompleteDelegate oFA)
	{
		registering = false;

		// save off callbacks provide by UI caller
		this.onFacebookLoginComplete = oFA;

		TelbetoClient.Instance.LogMessage( "[FacebookFlow] Callbacks set, now attempting to login to Facebook...", LogLevel.LOG_LEVEL_DEBUG );

		// Fallback order for udid: the in-memory value, then TelbetoLoginId from PlayerPrefs, then
		// Unity's device identifier. An empty result is only logged.
		if ( String.IsNullOrEmpty( Telbeto.Instance.udid ) )
			Telbeto.Instance.udid = PlayerPrefs.GetString( "TelbetoLoginId" );
		if ( String.IsNullOrEmpty( Telbeto.Instance.udid ) )
			Telbeto.Instance.udid = SystemInfo.deviceUniqueIdentifier;
		if ( String.IsNullOrEmpty( Telbeto.Instance.udid ) )
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Somehow we were unable to set the device id", LogLevel.LOG_LEVEL_WARN );

		// A wrapper already in COMPLETE skips facebook.Login and goes straight to Connect;
		// otherwise facebook.Login runs first and OnFacebookLoggedIn continues the flow.
		if ( facebook.status == FacebookStatus.COMPLETE )
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Already Logged In! Moving on to authenticating...", LogLevel.LOG_LEVEL_DEBUG );
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Connecting to Edge with FB\n" +
				"[FacebookFlow] player name: " + Telbeto.Instance.playerInfo.playerId + "\n" +
				"[FacebookFlow] auth: <hidden>\n" +
				"[FacebookFlow] id: " + facebook.id + "\n" +
				"[FacebookFlow] gameid: " + Telbeto.Instance.gameId, LogLevel.LOG_LEVEL_DEBUG );

			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Authenticating with Facebook credentials.", LogLevel.LOG_LEVEL_DEBUG, LogComponent.LOG_COMPONENT_TELBETO );

			TelbetoImpl.Instance.Connect( OnConnectAuthenticateFacebook );
		}
		else if ( facebook != null )
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Calling facebook.Login() using OnFacebookLoggedIn callback.", LogLevel.LOG_LEVEL_DEBUG );
			facebook.Login( OnFacebookLoggedIn );
		}
	}

	// Facebook login flow also does auto acount registering.
	private void OnRegistered(RegisterFacebookPlayerMessage rfpm)
	{
		TelbetoClient.Instance.LogMessage( "[FacebookFlow] OnRegistered called!", LogLevel.LOG_LEVEL_DEBUG, LogComponent.LOG_COMPONENT_TELBETO );

		if ( rfpm.succeeded )
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Register Facebook Successful!", LogLevel.LOG_LEVEL_DEBUG, LogComponent.LOG_COMPONENT_TELBETO );
			Telbeto.Instance.udid = rfpm.response.loginId;
			Telbeto.Instance.session = rfpm.response.session;
			Telbeto.Instance.playerInfo.playerId = rfpm.response.playerInfo.playerId;
			Telbeto.Instance.playerInfo.nickName = rfpm.response.playerInfo.nickName;
			Telbeto.Instance.loginType = LoginType.FACEBOOK;

			PlayerPrefs.SetString( "LastLoginType", "Facebook" );
			if ( String.IsNullOrEmpty( rfpm.response.session ) )
			{
				if ( PlayerPrefs.HasKey ( "Session" ) )
					PlayerPrefs.DeleteKey ( "Session" );
			}
			else
			{
				PlayerPrefs.SetString( "Session", rfpm.response.session );
			}
			PlayerPrefs.Save();

			TriggerCallersFBLoginDelegate( true );
		}
		else
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] OnRegistered Failed!", LogLevel.LOG_LEVEL_DEBUG );
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Error Type: " + rfpm.response.errorType + "\nDescription: " + rfpm.response.description,  LogLevel.LOG_LEVEL_DEBUG );

			Telbeto.Instance.loginError = rfpm.response.errorType;
			Telbeto.Instance.loginErrorDescription = "RegisterFacebookPlayer error: " + rfpm.response.description;

			TriggerCallersFBLoginDelegate ( false );
		}
	}

	/// <summary>
	/// Register-path counterpart of OnConnectAuthenticateFacebook. A failed connect records the
	/// same description as the authenticate path, so loginErrorDescription alone does not show
	/// which path failed.
	/// </summary>
	private void OnConnectRegisterFacebook( bool success )
	{
		if (success)
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Connect success, now Register FB player...", LogLevel.LOG_LEVEL_DEBUG );

			TelbetoInternal.RegisterFacebookPlayer(Telbeto.Instance.udid, facebook.auth, facebook.id, "millardfilmore", Telbeto.Instance.gameId, this.OnRegistered, null);
		}
		else
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Connect failed!", LogLevel.LOG_LEVEL_DEBUG );

			if ( Telbeto.Instance.loginError == ErrorType.NO_ERROR )
			{
				Telbeto.Instance.loginError = ErrorType.SEND_ERROR;
				Telbeto.Instance.loginErrorDescription = "Connection failed prior to Facebook auth";
			}

			TriggerCallersFBLoginDelegate ( false );
		}
	}
		
	/// <summary>
	/// Sets registering so that, if facebook.Login has to run, OnFacebookLoggedIn continues with
	/// registration. The udid is sent as currently held, with no fallback applied here.
	/// </summary>
	public void RegisterFacebookPlayer(OnFacebookLoginCompleteDelegate oFA)
	{
		registering = true;

		// save off callbacks provide by UI caller
		this.onFacebookLoginComplete = oFA;

		TelbetoClient.Instance.LogMessage( "[FacebookFlow] Callbacks set, now attempting to login to Facebook...", LogLevel.LOG_LEVEL_DEBUG );
		if ( facebook.status == FacebookStatus.COMPLETE )
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Already signed in to Facebook, ready to auth with:\n" +
				"[FacebookFlow] player name: " + Telbeto.Instance.playerInfo.playerId + "\n" +
				"[FacebookFlow] auth: <hidden>\n" +
				"[FacebookFlow] id: " + facebook.id + "\n" +
				"[FacebookFlow] gameid: " + Telbeto.Instance.gameId, 
				LogLevel.LOG_LEVEL_DEBUG );

			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Registering with Facebook credentials.", LogLevel.LOG_LEVEL_DEBUG, LogComponent.LOG_COMPONENT_TELBETO );

			TelbetoImpl.Instance.Connect( OnConnectRegisterFacebook );
		}
		else if ( facebook != null )
		{
			TelbetoClient.Instance.LogMessage( "[FacebookFlow] Calling facebook.Login() using OnFacebookLoggedIn callback.", LogLevel.LOG_LEVEL_DEBUG );
			facebook.Login( OnFacebookLoggedIn );
		}
	}

}

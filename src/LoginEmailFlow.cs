/*
 * Signs a player in, or registers them, by email against the Telbeto service and reports the
 * outcome through one stored callback. LoginEmailPlayer and RegisterEmailPlayer store the caller's
 * delegate and send an asynchronous request. The reply arrives at OnAuthenticated or OnRegistered.
 * On success, those handlers copy the login id, session and player details into the shared
 * Telbeto.Instance, then persist the login type, a password hash and the session in PlayerPrefs;
 * on failure they record the error there instead. Both branches end by passing the result to
 * TriggerCallersLoginDelegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

using UnityEngine;
using System.Diagnostics;

using zenmetor.Telbeto;
using zenmetor.Telbeto.Internal;

public class LoginEmailFlow
{
	public delegate void OnEmailLoginCompleteDelegate( bool success );
	/// <summary>
	/// Holds only the latest caller's delegate, because each LoginEmailPlayer or
	/// RegisterEmailPlayer call overwrites it; if two requests overlap, both replies notify the
	/// later caller.
	/// </summary>
	public OnEmailLoginCompleteDelegate onEmailLoginComplete;
	public float? timeout;

	public LoginEmailFlow()
	{
	}

	private void TriggerCallersLoginDelegate( bool success )
	{
		if ( onEmailLoginComplete != null ) 
		{
			try 
			{
				onEmailLoginComplete( success );
			} 
			catch ( Exception ex ) 
			{
				// The exception's own frames come first, then the current call chain starting one
				// level up, which skips this method; the exception is handed to OnException and
				// not rethrown, so the reply handler that called this method still finishes.
				var outer = new StackTrace( 1, true );
				var inner = new StackTrace( ex, true );
				var frames = inner.GetFrames().ToList();
				frames.AddRange( outer.GetFrames().ToList() );

				TelbetoClient.Instance.OnException( ex, frames );
			}
		}
	}

	/// <summary>
	/// A one-way hash of the login (PBKDF2, salted with the email): the password cannot be read back from it.
	/// </summary>
	private static string EmailHash( string email, string password )
	{
		byte[] hash = Rfc2898DeriveBytes.Pbkdf2( password, Encoding.UTF8.GetBytes( email ), 100000, HashAlgorithmName.SHA256, 32 );
		// BitConverter yields dash-separated upper-case pairs, such as "AB-01", and this line
		// turns them into "ab01", so the 32 derived bytes become 64 lower-case hex characters.
		return BitConverter.ToString( hash ).Replace( "-", "" ).ToLower();
	}

	private void OnAuthenticated( AuthenticateEmailPlayerMessage aepm )
	{
		TelbetoClient.Instance.LogMessage( "[EmailFlow] OnAuthenticated called!", LogLevel.LOG_LEVEL_INFO );

		if ( aepm.succeeded )
		{
			// The hash uses the email echoed back in the request and the password held on
			// TelbetoImpl, not anything from the response.
			string emailHash = EmailHash( aepm.request.email, TelbetoImpl.Instance.rawPassword );

			TelbetoClient.Instance.LogMessage( "[EmailFlow] Authenticate Email Successful!", LogLevel.LOG_LEVEL_INFO );
			Telbeto.Instance.udid = aepm.response.loginId;
			Telbeto.Instance.session = aepm.response.session;
			Telbeto.Instance.playerInfo.playerId = aepm.response.playerInfo.playerId;
			Telbeto.Instance.playerInfo.nickName = aepm.response.playerInfo.nickName;
			Telbeto.Instance.loginType = LoginType.EMAIL;

			PlayerPrefs.SetString( "LastLoginType", "Email" );				
			PlayerPrefs.SetString( "EmailHash", emailHash );
			// A null or empty session deletes the stored Session key, so PlayerPrefs does not keep
			// one from an earlier login; otherwise the new session overwrites it.
			if ( String.IsNullOrEmpty( aepm.response.session ) )
			{
				if ( PlayerPrefs.HasKey ( "Session" ) )
					PlayerPrefs.DeleteKey ( "Session" );
			}
			else
			{
				PlayerPrefs.SetString( "Session", aepm.response.session );
			}
			// Writes the changed preferences to disk now rather than when the application quits.
			PlayerPrefs.Save();

			TriggerCallersLoginDelegate( true );			
		}
		else
		{
			TelbetoClient.Instance.LogMessage( "[EmailFlow] OnAuthenticated Failed!", LogLevel.LOG_LEVEL_INFO );
			TelbetoClient.Instance.LogMessage( "[EmailFlow] Error Type: " + aepm.response.errorType + "\nDescription: " + aepm.response.description,  LogLevel.LOG_LEVEL_INFO );

			// The delegate carries only a bool, so the error code and description stay on
			// Telbeto.Instance for the caller to read after the false callback.
			Telbeto.Instance.loginError = aepm.response.errorType;
			Telbeto.Instance.loginErrorDescription = "AuthenticateEmailPlayer error: " + aepm.response.description;

			TriggerCallersLoginDelegate( false );
		}
	}
		
	public void LoginEmailPlayer( string email, string password, OnEmailLoginCompleteDelegate oEA)
	{			
		// save off callbacks provide by UI caller
		this.onEmailLoginComplete = oEA;

		TelbetoClient.Instance.LogMessage( "[EmailFlow] Callback set, now attempting to login with email...", LogLevel.LOG_LEVEL_DEBUG );

		// udid comes from the first non-empty of these: the value already in memory, the login id
		// stored under TelbetoLoginId, then Unity's device identifier. If all three are empty,
		// only a warning is logged and the request is still sent.
		if ( String.IsNullOrEmpty( Telbeto.Instance.udid ) )
			Telbeto.Instance.udid = PlayerPrefs.GetString( "TelbetoLoginId", String.Empty );

		if ( String.IsNullOrEmpty( Telbeto.Instance.udid ) )
			Telbeto.Instance.udid = SystemInfo.deviceUniqueIdentifier;

		if ( String.IsNullOrEmpty( Telbeto.Instance.udid ) )
			TelbetoClient.Instance.LogMessage( "[EmailFlow] Somehow we were unable to set the device id", LogLevel.LOG_LEVEL_WARN );

		TelbetoInternal.AuthenticateEmailPlayer(Telbeto.Instance.udid, email, password, Telbeto.Instance.gameId, this.OnAuthenticated, null);
	}

	// Email login flow also does account register.
	private void OnRegistered( RegisterEmailPlayerMessage repm )
	{
		TelbetoClient.Instance.LogMessage( "[EmailFlow] OnRegistered called!", LogLevel.LOG_LEVEL_INFO );
		if ( repm.succeeded )
		{
			// Follows OnAuthenticated step for step, differing only in the message type and the
			// error prefix, so a change to one handler needs the same change in the other.
			string emailHash = EmailHash( repm.request.email, TelbetoImpl.Instance.rawPassword );

			TelbetoClient.Instance.LogMessage( "[EmailFlow] Register Email Successful!", LogLevel.LOG_LEVEL_INFO );
			Telbeto.Instance.udid = repm.response.loginId;
			Telbeto.Instance.session = repm.response.session;
			Telbeto.Instance.playerInfo.playerId = repm.response.playerInfo.playerId;
			Telbeto.Instance.playerInfo.nickName = repm.response.playerInfo.nickName;
			Telbeto.Instance.loginType = LoginType.EMAIL;

			PlayerPrefs.SetString( "LastLoginType", "Email" );				
			PlayerPrefs.SetString( "EmailHash", emailHash );
			if ( String.IsNullOrEmpty( repm.response.session ) )
			{
				if ( PlayerPrefs.HasKey ( "Session" ) )
					PlayerPrefs.DeleteKey ( "Session" );
			}
			else
			{
				PlayerPrefs.SetString( "Session", repm.response.session );
			}
			PlayerPrefs.Save();

			TriggerCallersLoginDelegate( true );
		}
		else
		{
			TelbetoClient.Instance.LogMessage( "[EmailFlow] OnRegistered Failed!", LogLevel.LOG_LEVEL_INFO );
			TelbetoClient.Instance.LogMessage( "[EmailFlow] Error Type: " + repm.response.errorType + "\nDescription: " + repm.response.description,  LogLevel.LOG_LEVEL_INFO );

			Telbeto.Instance.loginError = repm.response.errorType;
			Telbeto.Instance.loginErrorDescription = "RegisterEmailPlayer error: " + repm.response.description;

			TriggerCallersLoginDelegate( false );
		}
	}

	public void RegisterEmailPlayer( string email, string password, OnEmailLoginCompleteDelegate oEA)
	{			
		// save off callbacks provide by UI caller
		this.onEmailLoginComplete = oEA;

		TelbetoClient.Instance.LogMessage( "[EmailFlow] Callback set, now attempting to register email...", LogLevel.LOG_LEVEL_DEBUG );

		// Sends Telbeto.Instance.udid as it currently stands; no stored or device id is filled in
		// first.
		TelbetoInternal.RegisterEmailPlayer( Telbeto.Instance.udid, email, password, Telbeto.Instance.gameId, this.OnRegistered, null);
	}

}

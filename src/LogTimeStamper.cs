/*
 * Formats each log record as level, logger name, a UTC timestamp with the realtime-since-startup
 * value, then the formatted message. The timestamp comes from server time when it is valid and
 * from the device clock otherwise.
 */
using System;
using UnityEngine;

public class LogTimeStamper : Logging.IFormatter
{
	public LogTimeStamper ()
	{
	}

	public string Format (ref Logging.LogRecord record)
	{
		string message = string.Empty;
		if(Env.serverTime != null && Env.serverTime.HasValidServerTime)
		{
			// The suffix marks the clock used: (s) for server time and (c) for the device clock.
			message = FormatTime( Env.serverTime.UtcNow ) + " (s)";
		}
		else
		{
			message = FormatTime( DateTime.UtcNow ) + " (c)";
		}
		message += " (" + Time.realtimeSinceStartup + ") ";

		return Logging.GetLevelName( record.Level ) + ":" + record.Name + ": " + message + " : " + Logging.SimpleFormatter.FormatMessage( record.Format, record.Args );
	}

	private static string FormatTime( DateTime dateTime )
	{
		return dateTime.ToString( FORMAT );
	}

	private const string FORMAT = "yyyy-MM-dd HH:mm:ss";
}

using System;

/// <summary>
/// Log records, their levels and the formatter that turns a record into one line.
/// </summary>
public static class Logging
{
	public enum Level
	{
		Debug,
		Info,
		Warn,
		Error,
		Critical
	}

	public struct LogRecord
	{
		public Level Level;
		public string Name;
		public string Format;
		public object[] Args;
	}

	public interface IFormatter
	{
		string Format(ref LogRecord record);
	}

	/// <summary>
	/// "LEVEL:name: message".
	/// </summary>
	public class SimpleFormatter : IFormatter
	{
		public string Format(ref LogRecord record)
		{
			return GetLevelName(record.Level) + ":" + record.Name + ": " + FormatMessage(record.Format, record.Args);
		}

		/// <summary>
		/// The format is used as is when there are no arguments, so braces in plain text are kept.
		/// </summary>
		public static string FormatMessage(string format, object[] args)
		{
			if (args == null || args.Length == 0)
			{
				return format;
			}
			return string.Format(format, args);
		}
	}

	/// <summary>The formatter every logger uses.</summary>
	public static IFormatter DefaultFormatter = new SimpleFormatter();

	public static string GetLevelName(Level level)
	{
		return level.ToString().ToUpperInvariant();
	}
}

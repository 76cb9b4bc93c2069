/// <summary>
/// A named logger, one per type T. T's constructor names it with SetLoggerName; it is created on
/// the first message. Lines go to the engine's log by level, formatted by
/// Logging.DefaultFormatter.
/// </summary>
public class LoggerSingleton<T> where T : LoggerSingleton<T>, new()
{
	private static T _instance;
	private static string _name = typeof(T).Name;

	public static void SetLoggerName(string name)
	{
		_name = name;
	}

	public static void Debug(string format, params object[] args)
	{
		Log(Logging.Level.Debug, format, args);
	}

	public static void Info(string format, params object[] args)
	{
		Log(Logging.Level.Info, format, args);
	}

	public static void Warn(string format, params object[] args)
	{
		Log(Logging.Level.Warn, format, args);
	}

	public static void Error(string format, params object[] args)
	{
		Log(Logging.Level.Error, format, args);
	}

	public static void Critical(string format, params object[] args)
	{
		Log(Logging.Level.Critical, format, args);
	}

	private static void Log(Logging.Level level, string format, object[] args)
	{
		if (_instance == null)
		{
			_instance = new T();
		}
		Logging.LogRecord record = new Logging.LogRecord();
		record.Level = level;
		record.Name = _name;
		record.Format = format;
		record.Args = args;
		string line = Logging.DefaultFormatter.Format(ref record);
		if (level >= Logging.Level.Error)
		{
			UnityEngine.Debug.LogError(line);
		}
		else if (level == Logging.Level.Warn)
		{
			UnityEngine.Debug.LogWarning(line);
		}
		else
		{
			UnityEngine.Debug.Log(line);
		}
	}
}

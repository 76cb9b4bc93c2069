/// <summary>
/// Named logger for application-wide messages that belong to no service.
/// </summary>
public class AppLogger : LoggerSingleton<AppLogger>
{
	public AppLogger()
	{
		SetLoggerName("AppLogger");
	}
}

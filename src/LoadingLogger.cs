/// <summary>
/// Named logger for the steps of the game's start-up and loading.
/// </summary>
public class LoadingLogger : LoggerSingleton<LoadingLogger>
{
	public LoadingLogger()
	{
		SetLoggerName("LoadingLogger");
	}
}

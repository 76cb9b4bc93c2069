using System;
using UnityEngine;

/// <summary>
/// Logs the system the game runs on, once at start-up.
/// </summary>
public class SysInfoLogger : LoggerSingleton<SysInfoLogger>
{
	public SysInfoLogger()
	{
		SetLoggerName("SysInfoLogger");
	}

	public static void LogSysInfo()
	{
		Info("OS: {0}; processors: {1}; runtime: {2}; screen: {3}x{4}", Environment.OSVersion, Environment.ProcessorCount, Environment.Version, Screen.width, Screen.height);
	}
}

// Stands in for the AJavaTools Android bridge (device info, build properties, native dialogs).
// Locale comes from PLAYER_LOCALE, files live in Application.persistentDataPath, build properties
// are read from build.properties beside the assembly; dialogs and toasts are printed.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class AJavaTools
{
	static void Log(string text)
	{
		Debug.Log("[AJavaTools] " + text);
	}

	public static void Init(GameObject receiver)
	{
		Log("Init, messages go to " + receiver.name);
	}

	public static class Util
	{
		public static void VerifySignature()
		{
			Log("VerifySignature");
		}

		public static void LogEventOBB()
		{
			Log("LogEventOBB");
		}

		public static void LogEventDataRestored()
		{
			Log("LogEventDataRestored");
		}

		public static void RelaunchGame(int delayMs)
		{
			Log("RelaunchGame in " + delayMs + " ms");
		}

		/// <summary>
		/// True until the data folder holds the first-launch mark, which the first call writes.
		/// </summary>
		public static bool IsFirstLaunch()
		{
			string mark = Path.Combine(Application.persistentDataPath, "first_launch_done");
			if (File.Exists(mark))
			{
				return false;
			}
			File.WriteAllText(mark, DateTime.UtcNow.ToString("o"));
			return true;
		}
	}

	public static class UI
	{
		public static void StartIndeterminateProgress(int style)
		{
			Log("progress spinner shown");
		}

		public static void StopIndeterminateProgress()
		{
			Log("progress spinner hidden");
		}

		public static void ShowAlert(string receiver, string method, string title, string message, string button1, string button2, string button3)
		{
			Log("alert \"" + title + "\": " + message + " [" + string.Join("|", new[] { button1, button2, button3 }) + "] (reply: " + receiver + "." + method + ")");
		}

		/// <summary>
		/// Android string resources are not shipped, so an id reads as itself.
		/// </summary>
		public static string GetString(string id)
		{
			return id;
		}
	}

	public static class Properties
	{
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					string dir = Path.GetDirectoryName(typeof(AJavaTools).Assembly.Location);
					string file = Path.Combine(dir, "build.properties");
					if (!File.Exists(file))
					{
						file = Path.Combine(dir, "Android", "build.properties");
					}
					foreach (string line in File.ReadAllLines(file))
					{
						int eq = line.IndexOf('=');
						if (eq > 0 && !line.TrimStart().StartsWith("#"))
						{
							values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
						}
					}
				}
				return values;
			}
		}

		public static string GetProperty(string key, string defaultValue)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static string GetBuildTag()
		{
			return GetProperty("build.tag", null);
		}

		public static string GetBuildType()
		{
			return GetProperty("build.type", string.Empty);
		}

		public static bool IsBuildGoogle()
		{
			return GetBuildType() == "google";
		}

		public static bool IsBuildAmazon()
		{
			return GetBuildType() == "amazon";
		}

		public static bool IsBuildTStore()
		{
			return GetBuildType() == "tstore";
		}
	}

	public static class GameInfo
	{
		public static string GetExternalFilesPath()
		{
			return Application.persistentDataPath;
		}

		public static string GetFilesPath()
		{
			return Application.persistentDataPath;
		}

		public static string GetVersionName()
		{
			return Properties.GetProperty("version.name", string.Empty);
		}
	}

	public static class DeviceInfo
	{
		/// <summary>
		/// Language and country run together in lower case, e.g. "zh-CN" gives "zhcn".
		/// </summary>
		public static string GetDeviceLocale()
		{
			string locale = Environment.GetEnvironmentVariable("PLAYER_LOCALE");
			if (string.IsNullOrEmpty(locale))
			{
				locale = "en";
			}
			return locale.Replace("-", string.Empty).Replace("_", string.Empty).ToLowerInvariant();
		}
	}
}

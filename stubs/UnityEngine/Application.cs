// Stands in for the engine's Application, Time, Screen, SystemInfo and Debug: paths, scenes, virtual time, logging.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		static readonly string[] bootScene = { "Boot" };
		static System.Collections.Generic.List<string> scenes = new System.Collections.Generic.List<string>(bootScene);

		public static int targetFrameRate = -1;
		/// <summary>
		/// platform is fixed at Android in this stub, whatever the host, while Unity reports the
		/// platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string persistentDataPath { get { return Directory.CreateDirectory(Runner.DataPath).FullName; } }
		public static string temporaryCachePath { get { return Directory.CreateDirectory(Path.Combine(Runner.DataPath, "cache")).FullName; } }

		/// <summary>
		/// OpenURL only logs the URL here, while Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		/// <summary>Sends OnApplicationQuit and asks the host to end the run.</summary>
		public static void Quit() { Runner.Quit(); }

		#region Scenes
		public static int loadedLevel { get; private set; }
		public static string loadedLevelName { get; private set; } = bootScene[0];

		internal static void ResetScene()
		{
			scenes = new System.Collections.Generic.List<string>(bootScene);
			loadedLevel = 0;
			loadedLevelName = bootScene[0];
		}

		public static void LoadLevel(string name) { Load(name, false); }
		/// <summary>
		/// The index counts scenes in the order this stub has loaded them, starting with Boot, not
		/// the build settings list Unity uses, so an index not yet loaded throws.
		/// </summary>
		public static void LoadLevel(int index) { Load(scenes[index], false); }
		public static void LoadLevelAdditive(string name) { Load(name, true); }

		/// <summary>Loads at the end of the frame: drops what is not kept on load, then builds the view Scenes/name if there is one.</summary>
		static void Load(string name, bool additive)
		{
			Runner.ScheduleLoad(() =>
			{
				if (!additive)
					foreach (GameObject go in Runner.objects.ToArray())
						if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) go.DestroyTree();
				if (!scenes.Contains(name)) scenes.Add(name);
				loadedLevel = scenes.IndexOf(name);
				loadedLevelName = name;
				GameObject view = Resources.Load("Scenes/" + name, typeof(GameObject)) as GameObject;
				if (view != null)
				{
					System.Collections.Generic.Dictionary<object, object> map;
					Cloner.CloneTree(view, out map).Enter();
				}
				Runner.OnSceneLoaded(name);
			});
		}
		#endregion
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			realtimeSinceStartup += step;
			deltaTime = step * timeScale;
			time += deltaTime;
		}

		/// <summary>The application is in the background: only the real clock moves.</summary>
		internal static void PassInBackground(float seconds)
		{
			realtimeSinceStartup += seconds;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Screen size is fixed at 1280 by 720 here, while Unity reports the real display or
		/// window.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		/// <summary>Stable for a data folder, so each folder is one device.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(Runner.DataPath)));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	public static class Debug
	{
		/// <summary>
		/// isDebugBuild is always false here, while Unity gives true in the editor and development
		/// builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
	}
}

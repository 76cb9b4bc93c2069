// Stands in for the engine's player loop: a static runner that steps frames on virtual time, for the host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Runner
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Object> destroys = new List<Object>();
		static readonly List<Action> loads = new List<Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string dataPath = Path.Combine(AppContext.BaseDirectory, "PlayerData");

		/// <summary>Virtual seconds one frame lasts.</summary>
		public static float StepSeconds = 1f / 30f;

		/// <summary>Set by Pause(true): the application is in the background, where no frame runs and only the clock moves.</summary>
		public static bool Paused { get; private set; }

		/// <summary>Set by Application.Quit (or Quit()); the host ends its run when it sees it.</summary>
		public static bool QuitRequested { get; private set; }

		/// <summary>Exceptions thrown by messages, invokes and coroutines (logged, as the engine does, and kept here).</summary>
		public static readonly List<Exception> Errors = new List<Exception>();

		/// <summary>Raised with the scene's name after a level has loaded.</summary>
		public static event Action<string> SceneLoaded;

		/// <summary>Application.persistentDataPath: where PlayerPrefs and the game's files are kept.</summary>
		public static string DataPath
		{
			get { return dataPath; }
			set
			{
				dataPath = value;
				PlayerPrefs.Unload();
			}
		}

		#region Frames
		/// <summary>Runs one frame: starts, updates, invokes, coroutines, late updates, end of frame, destroys, loads.</summary>
		public static void Step()
		{
			if (QuitRequested) return;
			if (Paused)
			{
				Time.PassInBackground(StepSeconds);
				return;
			}
			Time.Advance(StepSeconds);
			RunStarts();
			foreach (MonoBehaviour mb in live.ToArray())
				if (mb.onEnabled && mb.started) Send(mb, "Update");
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.at > Time.time || !invokes.Contains(i)) continue;
				invokes.Remove(i);
				Send(i.owner, i.method);
			}
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.WaitsForEndOfFrame && c.Ready()) c.Advance();
			foreach (MonoBehaviour mb in live.ToArray())
				if (mb.onEnabled && mb.started) Send(mb, "LateUpdate");
			foreach (Coroutine c in coroutines.ToArray())
				if (c.WaitsForEndOfFrame && c.Ready()) c.Advance();
			Object[] dying = destroys.ToArray();
			destroys.Clear();
			foreach (Object o in dying) Object.DestroyImmediate(o);
			Action[] pending = loads.ToArray();
			loads.Clear();
			foreach (Action load in pending) load();
			Input.EndFrame();
		}

		/// <summary>Runs frames for the given virtual seconds (stops early once quit is requested).</summary>
		public static void Run(float seconds)
		{
			for (float t = 0f; t < seconds - 1e-4f && !QuitRequested; t += StepSeconds) Step();
		}

		/// <summary>Runs frames until the condition holds or the seconds run out; tells whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, float seconds)
		{
			for (float t = 0f; !condition(); t += StepSeconds)
			{
				if (t >= seconds || QuitRequested) return false;
				Step();
			}
			return true;
		}

		static void RunStarts()
		{
			while (pendingStarts.Count > 0)
			{
				MonoBehaviour[] list = pendingStarts.ToArray();
				pendingStarts.Clear();
				foreach (MonoBehaviour mb in list)
				{
					if (mb.destroyed || mb.started || !mb.onEnabled) continue;
					mb.started = true;
					Send(mb, "Start");
				}
			}
		}
		#endregion

		#region Host hooks
		/// <summary>Destroys every object and resets time, scene, input, prefs cache, the SceneLoaded hook and the quit flag.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null) go.DestroyTree();
			objects.Clear();
			live.Clear();
			pendingStarts.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			loads.Clear();
			Errors.Clear();
			Time.Reset();
			Application.ResetScene();
			Resources.ClearCache();
			Input.Clear();
			PlayerPrefs.Unload();
			SceneLoaded = null;
			QuitRequested = false;
			Paused = false;
		}

		/// <summary>Sends OnApplicationPause(paused) to every component of the active objects; from a pause to its resume no frame runs.</summary>
		public static void Pause(bool paused)
		{
			if (Paused == paused) return;
			if (!paused) Paused = false;
			Broadcast("OnApplicationPause", paused);
			Paused = paused;
		}

		/// <summary>Sends OnApplicationQuit, saves PlayerPrefs and sets QuitRequested.</summary>
		public static void Quit()
		{
			if (QuitRequested) return;
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		static void Broadcast(string message, object arg)
		{
			foreach (GameObject go in objects.ToArray())
				if (go.live)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, message, arg, arg != null);
		}
		#endregion

		#region Internals
		internal static void ScheduleDestroy(Object obj)
		{
			destroys.Add(obj);
		}

		internal static void ScheduleLoad(Action load)
		{
			loads.Add(load);
		}

		internal static void OnSceneLoaded(string name)
		{
			SceneLoaded?.Invoke(name);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner) c.Stop();
		}

		internal static void Error(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Errors.Add(e);
			Debug.LogError(e.ToString());
		}

		static MethodInfo Find(Type type, string name, bool hasArg)
		{
			string key = type.FullName + ":" + name + ":" + hasArg;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				MethodInfo[] all = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
				found = all.FirstOrDefault(m => m.GetParameters().Length == (hasArg ? 1 : 0)) ?? all.FirstOrDefault();
			}
			methods[key] = found;
			return found;
		}

		/// <summary>Calls the named method (any visibility) if the target has it; a returned IEnumerator runs as a coroutine.</summary>
		internal static bool Send(object target, string name, object arg = null, bool hasArg = false)
		{
			MethodInfo mi = Find(target.GetType(), name, hasArg);
			if (mi == null) return false;
			IEnumerator routine = Invoke(target, mi, arg) as IEnumerator;
			if (routine != null && target is MonoBehaviour mb) mb.StartCoroutine(routine);
			return true;
		}

		static object Invoke(object target, MethodInfo mi, object arg)
		{
			ParameterInfo[] ps = mi.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
				else if (arg is IConvertible && !pt.IsInstanceOfType(arg) && typeof(IConvertible).IsAssignableFrom(pt)) arg = Convert.ChangeType(arg, pt);
				args = new[] { arg };
			}
			try
			{
				return mi.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Error(e);
				return null;
			}
		}
		#endregion
	}
}

// Stands in for the device's host of the engine: boots the game headless and drives it from commands on standard input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

static class Program
{
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	static int Main(string[] args)
	{
		string data = Path.Combine(Environment.CurrentDirectory, "player-data"), locale = "en";
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--locale") locale = args[i + 1];
			else if (args[i] == "--resources") Environment.SetEnvironmentVariable("PLAYER_RESOURCES", Path.GetFullPath(args[i + 1]));
			else
			{
				Console.Error.WriteLine("usage: Player [--data DIR] [--locale CODE] [--resources DIR]");
				return 2;
			}
		}
		Runner.DataPath = data;
		GameServer.Register();
		Environment.SetEnvironmentVariable("PLAYER_LOCALE", locale);
		System.Type boot = Type.GetType("Zenmetor.ContractKiller3.Boot, Assembly-CSharp", true);
		Action createBoot = () => new GameObject("Boot").AddComponent(boot);
		Runner.SceneLoaded += scene =>
		{
			if (scene == "Boot" && UnityEngine.Object.FindObjectOfType(boot) == null) createBoot();
		};
		createBoot();
		// Like a device, the player is shown the game once it has left the boot scene and its first screen has settled.
		// The network answers in real time, so frames wait for it as a device's do, for up to a minute.
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!Runner.RunUntil(() => Application.loadedLevel != 0, 1f) && clock.Elapsed.TotalSeconds < 60 && !Runner.QuitRequested)
			System.Threading.Thread.Sleep(30);
		Runner.Run(2f);
		string line;
		while (!Runner.QuitRequested && (line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0) continue;
			try
			{
				Command(line.Trim());
			}
			catch (Exception e)
			{
				Console.WriteLine("> error: " + e.Message);
			}
			Runner.Run(1f);
		}
		Runner.Quit();
		Runner.Reset();
		return 0;
	}

	static void Command(string line)
	{
		string[] parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		switch (parts[0])
		{
			case "wait":
				Runner.Run(Number(parts[1]));
				break;
			case "screen":
				Screen();
				break;
			case "tap":
				GameObject target = Target(line.Substring(4).Trim());
				target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				break;
			case "type":
				TypeInto(Target(parts[1]), parts.Length > 2 ? parts[2] : "");
				break;
			case "drag":
				Vector2 delta = new Vector2(Number(parts[1]), Number(parts[2].Split(' ')[0]));
				// Once to each object that takes drags on its own; list rows only pass drags to their scroll view.
				var dragged = new HashSet<GameObject>();
				foreach (Component c in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
					if (!(c is UIDragScrollView) && c.GetType().GetMethod("OnDrag", Members, null, new[] { typeof(Vector2) }, null) != null && dragged.Add(c.gameObject))
						c.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
				break;
			case "key":
				if (parts.Length < 2 || parts[1] != "back") throw new ArgumentException("only 'key back' is known");
				Input.SetKeyDown(KeyCode.Escape);
				break;
			case "pause":
				Runner.Pause(true);
				break;
			case "resume":
				Runner.Pause(false);
				break;
			case "quit":
				Runner.Quit();
				break;
			default:
				throw new ArgumentException("unknown command " + parts[0]);
		}
	}

	static float Number(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	/// <summary>An active object by name or path of names; NAME[N] is the N-th active one of that name under its parent, as the screen lists it.</summary>
	static GameObject Target(string path)
	{
		string[] parts = path.Split('/');
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>())
		{
			Transform t = go.transform;
			int i = parts.Length - 1;
			while (i >= 0 && t != null && Named(t) == parts[i] && t.gameObject.activeInHierarchy)
			{
				t = t.parent;
				i--;
			}
			if (i < 0) return go;
		}
		throw new ArgumentException("no active object " + path);
	}

	/// <summary>The object's name, with [N] when it is the N-th (N > 1) active object of that name under its parent.</summary>
	static string Named(Transform t)
	{
		if (t.parent == null) return t.name;
		int n = 0;
		foreach (Transform sibling in t.parent)
		{
			if (sibling.name == t.name && sibling.gameObject.activeSelf) n++;
			if (sibling == t) break;
		}
		return n > 1 ? t.name + "[" + n + "]" : t.name;
	}

	/// <summary>Sets the first input's value under the object and submits it.</summary>
	static void TypeInto(GameObject go, string text)
	{
		foreach (Component c in go.GetComponentsInChildren<MonoBehaviour>())
		{
			PropertyInfo value = c.GetType().GetProperty("value", Members);
			if (value == null || value.PropertyType != typeof(string) || !value.CanWrite) continue;
			value.SetValue(c, text);
			MethodInfo submit = c.GetType().GetMethod("Submit", Members, null, System.Type.EmptyTypes, null);
			if (submit != null) submit.Invoke(c, null);
			else if (c.GetType().GetField("onSubmit", Members)?.GetValue(c) is IEnumerable list)
				foreach (object del in list.Cast<object>().ToArray()) del.GetType().GetMethod("Execute", System.Type.EmptyTypes)?.Invoke(del, null);
			return;
		}
		throw new ArgumentException("no input under " + go.name);
	}

	/// <summary>Prints the active UI trees: every object that shows a label, button, input or value, with its path.</summary>
	static void Screen()
	{
		GameObject[] roots = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(g => g.transform.parent == null).ToArray();
		GameObject[] ui = roots.Where(r => r.GetComponentsInChildren<MonoBehaviour>().Any(c => c.GetType().Name == "UIRoot" || c.GetType().Name == "UIPanel")).ToArray();
		Console.WriteLine("== screen (" + Application.loadedLevelName + ")");
		foreach (GameObject root in ui.Length > 0 ? ui : roots) Print(root.transform, "");
		Console.WriteLine("==");
	}

	static void Print(Transform t, string path)
	{
		path = path.Length == 0 ? t.name : path + "/" + Named(t);
		StringBuilder sb = new StringBuilder();
		foreach (Component c in t.GetComponents<MonoBehaviour>())
		{
			string name = c.GetType().Name;
			object text = Read(c, "text"), value = Read(c, "value"), enabled = Read(c, "isEnabled");
			if (name.StartsWith("Tween")) continue;
			if (text is string s && s.Length > 0) sb.Append(" [" + name + " \"" + s.Replace("\n", "\\n") + "\"]");
			else if (value != null) sb.Append(" [" + name + " value=" + value + "]");
			else if (enabled != null) sb.Append(" [" + name + (true.Equals(enabled) ? "" : " disabled") + "]");
		}
		if (sb.Length > 0) Console.WriteLine(path + sb);
		foreach (Transform child in t)
			if (child.gameObject.activeSelf) Print(child, path);
	}

	static object Read(Component c, string member)
	{
		PropertyInfo p = c.GetType().GetProperty(member, BindingFlags.Instance | BindingFlags.Public);
		if (p != null && p.CanRead && p.GetIndexParameters().Length == 0) return p.GetValue(c);
		return c.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public)?.GetValue(c);
	}
}

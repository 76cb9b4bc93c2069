// Stands in for the engine's PlayerPrefs: key/value pairs kept in one JSON file in Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		/// <summary>Values are kept as "i:" or "s:" followed by the value.</summary>
		static Dictionary<string, string> Prefs
		{
			get
			{
				if (prefs == null)
					prefs = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return prefs;
			}
		}

		internal static void Unload() { prefs = null; }

		static string Get(string key, char kind)
		{
			string v;
			return Prefs.TryGetValue(key, out v) && v[0] == kind ? v.Substring(2) : null;
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); }

		public static void SetString(string key, string value) { Prefs[key] = "s:" + value; }
		public static void SetInt(string key, int value) { Prefs[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }

		public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, 'i');
			return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}

		/// <summary>Writes the file (also done when the application quits).</summary>
		public static void Save()
		{
			if (prefs != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
		}
	}
}

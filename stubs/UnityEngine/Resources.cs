// Stands in for the engine's Resources and TextAsset: assets read from Assets/Resources next to the build, and first
// from the folder PLAYER_RESOURCES names, if any (a build variant's own resources, such as the online build's settings).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
	}

	public static class Resources
	{
		static readonly string[] textExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml" };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Assets", "Resources"); } }
		static string Variant { get { return Environment.GetEnvironmentVariable("PLAYER_RESOURCES"); } }

		internal static void ClearCache() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		/// <summary>
		/// A view (.prefab) as an inactive-scene template GameObject (or its component of the type), a text file as a
		/// TextAsset, and art of any kind as a blank placeholder; null when nothing fits.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			string file = Path.GetFileName(path);
			string[] files = new[] { Variant, Root }.Where(r => !string.IsNullOrEmpty(r)).Select(r => Path.GetDirectoryName(Path.Combine(r, path)))
				.Where(Directory.Exists).SelectMany(dir => Directory.GetFiles(dir, file + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == file)).ToArray();
			string prefab = files.FirstOrDefault(f => f.EndsWith(".prefab"));
			string text = files.FirstOrDefault(f => textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
			bool wantsObject = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (prefab != null && wantsObject)
			{
				GameObject go = (GameObject)Cached(path + ":prefab", () => Views.Build(File.ReadAllText(prefab), file));
				return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
			}
			if (text != null && (type == typeof(Object) || type == typeof(TextAsset)))
				return Cached(path + ":text", () => new TextAsset { name = file, bytes = File.ReadAllBytes(text) });
			bool art = !wantsObject && type != typeof(TextAsset) && !type.IsAbstract;
			if (art || (type == typeof(Object) && files.Length > 0))
				return Cached(path + ":" + type.FullName, () =>
				{
					Object o = (Object)Activator.CreateInstance(art ? type : typeof(Object), true);
					o.name = file;
					return o;
				});
			return null;
		}

		static Object Cached(string key, Func<Object> make)
		{
			Object o;
			if (!cache.TryGetValue(key, out o) || o == null) cache[key] = o = make();
			return o;
		}
	}
}

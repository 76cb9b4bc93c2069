// Stands in for the engine's prefab serialization: builds GameObject trees from JSON views and clones trees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Builds a template tree from a view: { name, active, layer, tag, components: { Type: { field: value } }, children: [...] }.</summary>
	internal static class Views
	{
		const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static GameObject Build(string json, string name)
		{
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
			{
				List<KeyValuePair<object, JsonElement>> fills = new List<KeyValuePair<object, JsonElement>>();
				GameObject root = Node(doc.RootElement, null, fills, name);
				foreach (KeyValuePair<object, JsonElement> f in fills) Fill(f.Key, f.Value, root);
				return root;
			}
		}

		static GameObject Node(JsonElement e, Transform parent, List<KeyValuePair<object, JsonElement>> fills, string name)
		{
			JsonElement v;
			GameObject go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : name, false);
			if (parent != null) go.transform.SetParent(parent, false);
			if (e.TryGetProperty("active", out v) && v.ValueKind == JsonValueKind.False) go.SetActive(false);
			if (e.TryGetProperty("layer", out v)) go.layer = v.ValueKind == JsonValueKind.Number ? v.GetInt32() : LayerMask.NameToLayer(v.GetString());
			if (e.TryGetProperty("tag", out v)) go.tag = v.GetString();
			if (e.TryGetProperty("components", out v))
				foreach (JsonProperty p in v.EnumerateObject())
				{
					Type t = FindType(p.Name);
					if (t == null)
					{
						Debug.LogWarning("View " + go.name + ": no component type " + p.Name);
						continue;
					}
					Component c = go.components.FirstOrDefault(x => x.GetType() == t) ?? go.AddComponent(t);
					fills.Add(new KeyValuePair<object, JsonElement>(c, p.Value));
				}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement child in v.EnumerateArray()) Node(child, go.transform, fills, "GameObject");
			return go;
		}

		internal static Type FindType(string name)
		{
			Type t;
			if (types.TryGetValue(name, out t)) return t;
			t = Type.GetType(name + ", Assembly-CSharp") ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
			if (t == null)
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					try { t = a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x)); }
					catch (ReflectionTypeLoadException) { }
					if (t != null) break;
				}
			return types[name] = t;
		}

		/// <summary>Sets each named field (or property; "m"/"_"-prefixed fields too) from the JSON object.</summary>
		static void Fill(object target, JsonElement obj, GameObject root)
		{
			foreach (JsonProperty p in obj.EnumerateObject())
			{
				Type t = target.GetType();
				FieldInfo f = Field(t, p.Name);
				PropertyInfo pi = f == null ? t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
				if (f == null && (pi == null || !pi.CanWrite))
				{
					string cap = char.ToUpperInvariant(p.Name[0]) + p.Name.Substring(1);
					f = Field(t, "m" + cap) ?? Field(t, "_" + p.Name) ?? Field(t, "m_" + p.Name);
				}
				try
				{
					if (f != null) f.SetValue(target, Value(p.Value, f.FieldType, root, f.GetValue(target)));
					else if (pi != null && pi.CanWrite) pi.SetValue(target, Value(p.Value, pi.PropertyType, root, pi.CanRead ? pi.GetValue(target) : null));
					else Debug.LogWarning("View " + root.name + ": no field " + p.Name + " on " + t.FullName);
				}
				catch (Exception e)
				{
					Debug.LogWarning("View " + root.name + ": cannot set " + p.Name + " on " + t.FullName + ": " + (e.InnerException ?? e).Message);
				}
			}
		}

		static FieldInfo Field(Type t, string name)
		{
			for (; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Instance);
				if (f != null) return f;
			}
			return null;
		}

		static object Value(JsonElement v, Type t, GameObject root, object current)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (v.ValueKind == JsonValueKind.String && (typeof(Object).IsAssignableFrom(t) || t.IsInterface)) return Reference(v.GetString(), t, root);
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive || t == typeof(decimal))
				return Convert.ChangeType(v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText(), t, CultureInfo.InvariantCulture);
			if (v.ValueKind == JsonValueKind.Array)
			{
				Type elem = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				object[] items = v.EnumerateArray().Select(x => Value(x, elem, root, null)).ToArray();
				if (t.IsArray)
				{
					Array a = Array.CreateInstance(elem, items.Length);
					for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
					return a;
				}
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object o in items) list.Add(o);
				return list;
			}
			if (v.ValueKind == JsonValueKind.Object)
			{
				object o = current ?? Activator.CreateInstance(t, true);
				Fill(o, v, root);
				return o;
			}
			Debug.LogWarning("View " + root.name + ": cannot set " + t.Name + " from " + v.GetRawText());
			return current;
		}

		/// <summary>"/" the root, "a/b" a descendant, "#Type" a component on it; other assets load from Resources.</summary>
		static object Reference(string path, Type t, GameObject root)
		{
			bool sceneObject = t == typeof(Object) || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || t.IsInterface;
			if (!sceneObject) return Resources.Load(path, t);
			int hash = path.IndexOf('#');
			string objPath = (hash < 0 ? path : path.Substring(0, hash)).Trim('/');
			Transform node = objPath.Length == 0 ? root.transform : root.transform.Find(objPath);
			object found = null;
			Type want = hash < 0 ? t : FindType(path.Substring(hash + 1));
			if (node != null && want != null)
			{
				found = want == typeof(GameObject) || want == typeof(Object) ? node.gameObject : (object)node.gameObject.GetComponent(want);
				if (t == typeof(GameObject) && found is Component c) found = c.gameObject;
				if (!t.IsInstanceOfType(found)) found = null;
			}
			if (found == null) Debug.LogWarning("View " + root.name + ": nothing at " + path + " for " + t.Name);
			return found;
		}
	}

	/// <summary>Deep copies a tree as Instantiate does: serialized fields are copied, references into the tree remapped.</summary>
	internal static class Cloner
	{
		static readonly object Skip = new object();
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

		internal static GameObject CloneTree(GameObject src, out Dictionary<object, object> map)
		{
			map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> pairs = new List<Component>();
			GameObject root = Node(src, null, map, pairs);
			foreach (Component c in pairs) CopyFields(c, map[c], map);
			return root;
		}

		static GameObject Node(GameObject s, Transform parent, Dictionary<object, object> map, List<Component> pairs)
		{
			GameObject g = new GameObject(s.name, false) { layer = s.layer, tag = s.tag };
			g.SetActive(s.activeSelf);
			map[s] = g;
			map[s.transform] = g.transform;
			if (parent != null) g.transform.SetParent(parent, false);
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localRotation = s.transform.localRotation;
			g.transform.localScale = s.transform.localScale;
			foreach (Component c in s.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
				map[c] = n;
				pairs.Add(c);
			}
			foreach (Transform child in s.transform.children) Node(child.gameObject, g.transform, map, pairs);
			return g;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				object v = Clone(f.GetValue(from), map);
				if (v != Skip) f.SetValue(to, v);
			}
		}

		/// <summary>Public and [SerializeField] fields; every field of the stand-ins' own types (they keep state in private fields).</summary>
		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] list;
			if (fields.TryGetValue(type, out list)) return list;
			List<FieldInfo> found = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Assembly == typeof(Object).Assembly;
					if (serialized && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Copyable(f.FieldType)) found.Add(f);
				}
			return fields[type] = found.ToArray();
		}

		static bool Copyable(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Copyable(t.GetGenericArguments()[0]);
			if (t.IsArray) return Copyable(t.GetElementType());
			// Any class outside the System namespaces counts as copyable here, whether or not it
			// is marked [Serializable]. Unity's serializer copies a field of a plain class type
			// only when that type carries [Serializable].
			return t.IsValueType || t == typeof(string) || t.Namespace == null || !t.Namespace.StartsWith("System");
		}

		static object Element(object v, Dictionary<object, object> map)
		{
			object n = Clone(v, map);
			return n == Skip ? v : n;
		}

		static object Clone(object v, Dictionary<object, object> map)
		{
			// A null field stays null in the clone. Unity's serializer instead fills a null field
			// of a [Serializable] class type with a new instance.
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object n;
			if (map.TryGetValue(v, out n)) return n;
			if (v is Object) return v;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				map[v] = copy;
				for (int i = 0; i < a.Length; i++) copy.SetValue(Element(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				map[v] = copy;
				foreach (object o in list) copy.Add(Element(o, map));
				return copy;
			}
			if (v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return Skip;
			n = Activator.CreateInstance(v.GetType(), true);
			// Recording the copy before its fields are copied lets a plain object that is shared,
			// or that refers back to itself, stay shared in the clone. Unity's serializer gives
			// each field of a class type not marked [SerializeReference] its own separate copy.
			map[v] = n;
			CopyFields(v, n, map);
			return n;
		}
	}
}

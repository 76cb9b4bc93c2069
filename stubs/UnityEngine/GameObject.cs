// Stands in for the engine's GameObject: components, activation with OnEnable/OnDisable, finds and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene, keepOnLoad;
		bool mActive = true;
		Transform mTransform;

		/// <summary>
		/// layer takes any int in this stub, while Unity logs an error for a layer outside 0 to 31
		/// and keeps the old one.
		/// </summary>
		public int layer;
		public string tag = "Untagged";

		public GameObject(string name) : this(name, true) { }

		/// <summary>A scene object, or (inScene false) a template kept out of the scene.</summary>
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			mTransform = new Transform();
			Attach(mTransform);
			if (inScene)
			{
				this.inScene = true;
				Runner.objects.Add(this);
			}
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return mActive; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = mTransform; t != null; t = t.parent)
					if (!t.gameObject.mActive) return false;
				return true;
			}
		}

		internal bool live { get { return inScene && !destroyed && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			// A destroyed object ignores SetActive here, while Unity throws a
			// MissingReferenceException.
			if (mActive == value || destroyed) return;
			mActive = value;
			Refresh();
		}

		/// <summary>Delivers Awake/OnEnable/OnDisable to this tree after its activation changed.</summary>
		internal void Refresh()
		{
			bool on = live;
			foreach (Component c in components.ToArray())
				(c as MonoBehaviour)?.Refresh(on);
			foreach (Transform child in mTransform.children.ToArray())
				child.gameObject.Refresh();
		}

		/// <summary>Puts a built tree (a clone or a loaded view) into the scene.</summary>
		internal void Enter()
		{
			foreach (Transform t in mTransform.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.inScene = true;
				Runner.objects.Add(t.gameObject);
			}
			Refresh();
		}

		#region Components
		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			(c as MonoBehaviour)?.Refresh(live);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }

		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			Collect(type, includeInactive, list);
			return list.ToArray();
		}

		void Collect(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !mActive) return;
			list.AddRange(GetComponents(type));
			foreach (Transform child in mTransform.children)
				child.gameObject.Collect(type, includeInactive, list);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = mTransform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		#endregion

		#region Messages
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed && Runner.Send(c, methodName, value, true)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		#endregion

		#region Destroy
		internal void RemoveComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb) mb.Refresh(false, true);
			c.destroyed = true;
			components.Remove(c);
		}

		internal void DestroyTree()
		{
			if (destroyed) return;
			foreach (Transform child in mTransform.children.ToArray())
				child.gameObject.DestroyTree();
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour) RemoveComponent(c);
			foreach (Component c in components) c.destroyed = true;
			destroyed = true;
			mTransform.SetParent(null, false);
			Runner.objects.Remove(this);
		}
		#endregion

		#region Find
		/// <summary>An active object by name, or by a path of names ("a/b", "/root/b").</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			if (rooted) parts = parts.Skip(1).ToArray();
			foreach (GameObject go in Runner.objects)
			{
				if (go.destroyed || go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.mTransform;
				int i = parts.Length - 1;
				while (i > 0 && t.parent != null && t.parent.name == parts[i - 1])
				{
					t = t.parent;
					i--;
				}
				if (i == 0 && (!rooted || t.parent == null)) return go;
			}
			return null;
		}
		#endregion
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}

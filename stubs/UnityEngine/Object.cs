// Stands in for the engine's UnityEngine.Object: names, destroyed objects compare equal to null, Destroy, Instantiate, finds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string mName;
		internal bool destroyed;
		static int lastId;
		readonly int id = ++lastId;

		public virtual string name
		{
			get { return mName; }
			set { mName = value; }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		#region Null semantics
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an == bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override bool Equals(object o) { return o is Object x ? this == x : o == null && destroyed; }

		public override int GetHashCode() { return id; }
		#endregion

		#region Destroy
		/// <summary>Destroys at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj != null) Runner.ScheduleDestroy(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			// A Transform takes its whole GameObject with it here, whereas Unity refuses to
			// destroy a Transform on its own and logs an error telling the caller to destroy the
			// GameObject instead.
			if (go != null) go.DestroyTree();
			else if (c is Transform) c.gameObject.DestroyTree();
			else if (c != null) c.gameObject.RemoveComponent(c);
			else obj.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}
		#endregion

		#region Instantiate
		public static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component c = original as Component;
			if (go == null && c == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.mName = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map;
			GameObject clone = Cloner.CloneTree(go ?? c.gameObject, out map);
			clone.name = (go ?? c.gameObject).name + "(Clone)";
			clone.Enter();
			return go != null ? clone : (Object)map[c];
		}
		#endregion

		#region Find
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		/// <summary>Components (or GameObjects) of the type on active objects of the scene.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Runner.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		#endregion
	}
}

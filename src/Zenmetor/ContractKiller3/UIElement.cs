using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Base of UI parts built from a view in Resources. An element that reports IsCached is kept,
	/// hidden, after Deactivate and reused by the next Create of the same path.
	/// </summary>
	public class UIElement : MonoBehaviour
	{
		/// <summary>
		/// Keeps the cached elements by view path.
		/// </summary>
		public class Manager
		{
			private readonly Dictionary<string, UIElement> _cache = new Dictionary<string, UIElement>();

			public UIElement Get(string path)
			{
				UIElement element;
				return _cache.TryGetValue(path, out element) && element != null ? element : null;
			}

			public void Put(string path, UIElement element)
			{
				_cache[path] = element;
			}

			public void Remove(UIElement element)
			{
				if (element._path != null && _cache.ContainsKey(element._path) && _cache[element._path] == element)
				{
					_cache.Remove(element._path);
				}
			}

			/// <summary>
			/// Destroys every cached element; a restart builds them again.
			/// </summary>
			public void ClearCache()
			{
				foreach (var element in _cache.Values)
				{
					if (element != null)
					{
						Destroy(element.gameObject);
					}
				}
				_cache.Clear();
			}
		}

		public static readonly Manager manager = new Manager();

		private string _path;

		public static T Create<T>(string resourcePath) where T : UIElement
		{
			return Create(typeof(T), resourcePath) as T;
		}

		public static UIElement Create(Type type, string resourcePath)
		{
			var element = manager.Get(resourcePath);
			if (element != null)
			{
				return element;
			}
			var go = Utils.LoadAndInstantiate(resourcePath);
			Assertion.Check(go != null, "No view at {0}", resourcePath);
			element = go.GetComponent(type) as UIElement;
			element._path = resourcePath;
			if (element.IsCached())
			{
				manager.Put(resourcePath, element);
			}
			return element;
		}

		public virtual bool IsCached()
		{
			return false;
		}

		/// <summary>
		/// Shows the element and runs OnActivate.
		/// </summary>
		public void Activate()
		{
			gameObject.SetActive(true);
			OnActivate();
		}

		/// <summary>
		/// Runs OnDeactivate, then destroys an element built by Create unless it is cached; a cached
		/// element, or one that is part of another view, is hidden.
		/// </summary>
		public void Deactivate()
		{
			OnDeactivate();
			if (_path != null && manager.Get(_path) != this)
			{
				Destroy(gameObject);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}

		protected virtual void OnActivate()
		{
		}

		protected virtual void OnDeactivate()
		{
		}

		/// <summary>
		/// The element is no longer reused: its next Deactivate destroys it.
		/// </summary>
		protected void DisableCaching()
		{
			manager.Remove(this);
		}
	}
}

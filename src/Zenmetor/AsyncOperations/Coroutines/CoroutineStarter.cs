/*
 * Runs coroutines on a hidden host MonoBehaviour that is created on first use and kept across
 * scene loads. Every CoroutineStarter instance shares this host through static fields.
 */
using System.Collections;
using UnityEngine;
using Zenmetor.AsyncOperations.Coroutines.Internals;


namespace Zenmetor.AsyncOperations.Coroutines
{
	public class CoroutineStarter : ICoroutineStarter
	{
		private static string hostName = "_Zenmetor.Coroutines.CoroutineStarter";
		private static CoroutineHost _host;
	    
		private static CoroutineHost host
		{
			get
			{
				if (_host == null)
				{
					GameObject gameObject = new GameObject(hostName);
					Object.DontDestroyOnLoad(gameObject);
					_host = gameObject.AddComponent<CoroutineHost>();
					_host.enabled = false;
					_host.useGUILayout = false;
				}
				
				return _host;
			}
		}

		/// <summary>
		/// The first call creates the host, and the returned Coroutine handle is passed back typed
		/// as object.
		/// </summary>
		public object StartCoroutine(IEnumerator enumerator)
		{
			return host.StartCoroutine(enumerator);
		}
	}
}

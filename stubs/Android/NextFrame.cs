// Stands in for the native plugins' callbacks into the game: answers the Android bridges give
// on a later frame are queued here and run by a hidden object's Update; one that throws is logged, as the engine does for messages.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Plugins
{
	internal class NextFrame : MonoBehaviour
	{
		static readonly List<Action> pending = new List<Action>();
		static NextFrame runner;

		/// <summary>
		/// Runs the action on the next frame.
		/// </summary>
		public static void Call(Action action)
		{
			pending.Add(action);
			if (runner == null)
			{
				var go = new GameObject("AndroidPluginCallbacks");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<NextFrame>();
			}
		}

		void Update()
		{
			var due = pending.ToArray();
			pending.Clear();
			foreach (var action in due)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Runner.Error(e);
				}
			}
		}
	}
}

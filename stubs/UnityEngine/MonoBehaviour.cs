// Stands in for the engine's MonoBehaviour: the lifecycle messages, coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, onEnabled, started;

		public bool useGUILayout { get; set; } = true;

		/// <summary>Sends Awake/OnEnable/OnDisable/OnDestroy as the object's state now asks.</summary>
		internal void Refresh(bool goLive, bool destroying = false)
		{
			if (destroyed) return;
			if (goLive && !awoken && !destroying)
			{
				awoken = true;
				Runner.Send(this, "Awake");
				if (destroyed) return;
			}
			bool want = goLive && enabled && !destroying;
			if (want && !onEnabled)
			{
				onEnabled = true;
				Runner.live.Add(this);
				Runner.Send(this, "OnEnable");
				if (!started) Runner.pendingStarts.Add(this);
			}
			else if (!want && onEnabled)
			{
				onEnabled = false;
				Runner.live.Remove(this);
				Runner.Send(this, "OnDisable");
			}
			if (!goLive || destroying) Runner.StopCoroutines(this);
			if (destroying)
			{
				Runner.invokes.RemoveAll(i => i.owner == this);
				if (awoken) Runner.Send(this, "OnDestroy");
			}
		}

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (go == null || !go.live)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine);
			Runner.coroutines.Add(co);
			co.Advance();
			return co;
		}
		#endregion

		#region Invoke
		/// <summary>Calls the named method after the given seconds of scaled time.</summary>
		public void Invoke(string methodName, float time)
		{
			Runner.invokes.Add(new Runner.Invocation { owner = this, method = methodName, at = Time.time + time });
		}
		#endregion
	}
}

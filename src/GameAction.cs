using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A step of work that may last several frames. Start runs it and lets the frame loop advance it
/// each Update until it finishes or is terminated; a parent action (ActionSequence) advances its
/// children itself.
/// </summary>
public abstract class GameAction
{
	private static readonly List<GameAction> _running = new List<GameAction>();
	private static GameObject _updater;

	internal bool IsDone { get; private set; }

	public void Start()
	{
		Begin();
		if (!IsDone)
		{
			if (_updater == null)
			{
				_updater = new GameObject("GameActionUpdater");
				_updater.AddComponent<Updater>();
				Object.DontDestroyOnLoad(_updater);
			}
			_running.Add(this);
		}
	}

	/// <summary>Stops the action where it is; it does nothing more.</summary>
	public void Terminate()
	{
		_running.Remove(this);
		if (!IsDone)
		{
			IsDone = true;
			OnTerminate();
		}
	}

	internal void Begin()
	{
		IsDone = false;
		OnStart();
	}

	internal void Tick()
	{
		if (!IsDone)
		{
			OnUpdate();
		}
	}

	protected void Finish()
	{
		IsDone = true;
	}

	/// <summary>Runs when the action starts; it may already Finish here.</summary>
	protected virtual void OnStart()
	{
	}

	/// <summary>Runs once a frame until the action calls Finish.</summary>
	protected virtual void OnUpdate()
	{
	}

	protected virtual void OnTerminate()
	{
	}

	/// <summary>Advances the started actions once a frame.</summary>
	private class Updater : MonoBehaviour
	{
		private void Update()
		{
			foreach (GameAction action in _running.ToArray())
			{
				action.Tick();
				if (action.IsDone)
				{
					_running.Remove(action);
				}
			}
		}
	}
}

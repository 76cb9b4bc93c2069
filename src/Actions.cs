using System;
using UnityEngine;

/// <summary>Calls a method and finishes.</summary>
public class ActionCall : GameAction
{
	private readonly Action _action;

	public ActionCall(Action action)
	{
		_action = action;
	}

	protected override void OnStart()
	{
		_action();
		Finish();
	}
}

/// <summary>Finishes once the condition is true, checked at start and then each frame.</summary>
public class ActionTrigger : GameAction
{
	private readonly Func<bool> _condition;

	public ActionTrigger(Func<bool> condition)
	{
		_condition = condition;
	}

	protected override void OnStart()
	{
		OnUpdate();
	}

	protected override void OnUpdate()
	{
		if (_condition())
		{
			Finish();
		}
	}
}

/// <summary>Finishes after the given seconds of real time, whatever the time scale.</summary>
public class ActionDelayRealtimeSec : GameAction
{
	private readonly float _seconds;
	private float _end;

	public ActionDelayRealtimeSec(float seconds)
	{
		_seconds = seconds;
	}

	protected override void OnStart()
	{
		_end = Time.realtimeSinceStartup + _seconds;
	}

	protected override void OnUpdate()
	{
		if (Time.realtimeSinceStartup >= _end)
		{
			Finish();
		}
	}
}

/// <summary>Finishes on the frame after the one it started in.</summary>
public class ActionWait1Frame : GameAction
{
	private int _startFrame;

	protected override void OnStart()
	{
		_startFrame = Time.frameCount;
	}

	protected override void OnUpdate()
	{
		if (Time.frameCount > _startFrame)
		{
			Finish();
		}
	}
}

using System.Collections.Generic;

/// <summary>
/// Runs its actions one after another. The next one starts in the same frame the previous one
/// finishes; terminating the sequence terminates the running one.
/// </summary>
public class ActionSequence : GameAction
{
	private readonly List<GameAction> _actions;
	private int _current;

	public ActionSequence(params GameAction[] actions)
		: this(new List<GameAction>(actions))
	{
	}

	public ActionSequence(List<GameAction> actions)
	{
		_actions = actions;
	}

	protected override void OnStart()
	{
		_current = 0;
		if (_actions.Count > 0)
		{
			_actions[0].Begin();
		}
		Advance();
	}

	protected override void OnUpdate()
	{
		_actions[_current].Tick();
		Advance();
	}

	protected override void OnTerminate()
	{
		if (_current < _actions.Count)
		{
			_actions[_current].Terminate();
		}
	}

	private void Advance()
	{
		// A step may terminate the sequence itself; then nothing more starts.
		while (!IsDone && _current < _actions.Count && _actions[_current].IsDone)
		{
			_current++;
			if (_current < _actions.Count)
			{
				_actions[_current].Begin();
			}
		}
		if (_current >= _actions.Count)
		{
			Finish();
		}
	}
}

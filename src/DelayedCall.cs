using System;

/// <summary>
/// Runs a method a frame later.
/// </summary>
public static class DelayedCall
{
	public static void ExecuteOnNextFrame(Action action)
	{
		new ActionSequence(new ActionWait1Frame(), new ActionCall(action)).Start();
	}
}

// Stands in for NGUI's EventDelegate: a callback, or a method name called by reflection on a target.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	/// <summary>The object whose method runs (set by views: "target"/"method").</summary>
	public MonoBehaviour target;
	public string method;
	Callback mCallback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { mCallback = call; }

	/// <summary>Runs the callback, else the named method (no arguments, public or not) on the target.</summary>
	public void Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return;
		}
		if (target == null || string.IsNullOrEmpty(method)) return;
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo mi = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
			if (mi != null)
			{
				mi.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
				return;
			}
		}
		Debug.LogError("EventDelegate: no method " + method + " on " + target.GetType().Name);
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
			if (del != null) del.Execute();
	}
}

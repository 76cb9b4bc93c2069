using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Small language helpers: null-safe event invocation (also as extension methods), joining and
/// date comparison.
/// </summary>
public static class LangUtils
{
	public static void InvokeEvent(this Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	public static void InvokeEvent<T>(this Action<T> action, T arg)
	{
		if (action != null)
		{
			action(arg);
		}
	}

	public static void InvokeEvent<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
	{
		if (action != null)
		{
			action(arg1, arg2);
		}
	}

	public static void InvokeEvent<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
	{
		if (action != null)
		{
			action(arg1, arg2, arg3, arg4);
		}
	}

	/// <summary>
	/// The items, each through toString when given, separated by ", ".
	/// </summary>
	public static string JoinToString<T>(this IEnumerable<T> items, Func<T, string> toString = null)
	{
		return toString == null ? string.Join(", ", items) : string.Join(", ", items.Select(toString));
	}

	public static DateTime GetEarliestDateTime(DateTime a, DateTime b)
	{
		return a < b ? a : b;
	}
}

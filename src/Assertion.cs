using System;

/// <summary>
/// Checks of conditions the code relies on. A failed check logs the message and throws, so the
/// code after it never runs on a broken assumption.
/// </summary>
public static class Assertion
{
	public static void Check(bool condition)
	{
		if (!condition)
		{
			Fail();
		}
	}

	public static void Check(bool condition, string format, params object[] args)
	{
		if (!condition)
		{
			Fail(format, args);
		}
	}

	public static void Fail()
	{
		Fail("Assertion failed");
	}

	public static void Fail(string format, params object[] args)
	{
		string message = Logging.SimpleFormatter.FormatMessage(format, args);
		AppLogger.Error(message);
		throw new InvalidOperationException(message);
	}
}

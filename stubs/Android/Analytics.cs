// Stands in for the Kontagent event SDK and the PlayHaven SDK's result types: each event call logs
// one line.
namespace Zenmetor.Kontagent
{
	public static class Kontagent
	{
		public static void LogEvent(string name, string st1, string st2, string st3, int? level, int? value)
		{
			global::AStats.Log("Kontagent", string.Join(" ", name, st1, st2, st3, level, value));
		}
	}
}

namespace Zenmetor.PlayHavenInterface
{
	public enum PurchaseResult
	{
		Bought,
		Cancelled,
		Error
	}
}

namespace PlayHaven
{
	public enum PurchaseResolution
	{
		Bought,
		Cancelled,
		Error
	}
}

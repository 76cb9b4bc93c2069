// Stands in for the platform's network-reachability query: WiFi unless a test sets otherwise.
namespace Zenmetor.Platform
{
	public static class Networking
	{
		public enum InternetConnectionStatus
		{
			Offline,
			WWAN,
			WiFi
		}

		public static InternetConnectionStatus connectionStatus = InternetConnectionStatus.WiFi;
	}
}

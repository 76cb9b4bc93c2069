// Stands in for the AStats analytics bridge (Flurry, Nanigans, Kontagent, AdX): each call logs
// one line.
using UnityEngine;

/// <summary>
/// Log writes "[sdk] text" to Debug.Log. The ad, billing and social stubs log through it too.
/// </summary>
public static class AStats
{
	internal static void Log(string sdk, string text)
	{
		Debug.Log("[" + sdk + "] " + text);
	}

	public static void Init()
	{
		Log("AStats", "Init");
	}

	public static class Nanigans
	{
		public static void Init(string appId)
		{
			Log("Nanigans", "Init " + appId);
		}

		public static void TrackEvent(string type, string name, string value)
		{
			Log("Nanigans", string.Join(" ", type, name, value));
		}
	}

	public static class Flurry
	{
		public static void SetUserId(string userId)
		{
			Log("Flurry", "SetUserId " + userId);
		}

		public static void StartSession(string apiKey, string userId)
		{
			Log("Flurry", "StartSession for " + userId);
		}

		public static void EndSession()
		{
			Log("Flurry", "EndSession");
		}
	}
}

namespace Zenmetor.Plugins.AStats
{
	public static class Kontagent
	{
		public static void Init()
		{
			global::AStats.Log("Kontagent", "Init");
		}
	}

	public static class AdX
	{
		public static void Init()
		{
			global::AStats.Log("AdX", "Init");
		}

		public static void SendEvent(string name, string data, string currency)
		{
			global::AStats.Log("AdX", string.Join(" ", name, data, currency));
		}
	}
}

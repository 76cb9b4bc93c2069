// Stands in for the ASocial game-services SDKs (Google Play Game Services, Amazon GameCircle):
// sign-in succeeds as a local player; achievements, leaderboard scores and the cloud save are
// kept in memory and shared by both.
using System;
using System.Collections.Generic;
using Zenmetor.Plugins;

namespace Zenmetor.Plugins.ASocial
{
	/// <summary>
	/// PlayGameServices sign-in completes only when the NextFrame queue runs, while Amazon.Init
	/// signs GameCircle in and marks Whispersync loaded at once. Cloud loads, saves and conflict
	/// resolution raise their events synchronously. A later write to an id replaces the earlier
	/// one.
	/// </summary>
	public class CloudDataLoadedEventArgs : EventArgs
	{
		readonly byte[] data;

		public CloudDataLoadedEventArgs(byte[] data)
		{
			this.data = data;
		}

		public byte[] GetRawSaveData()
		{
			return data;
		}
	}

	public class CloudConflictEventArgs : EventArgs
	{
	}

	public class RetrievedLeaderboardScoresArgs : EventArgs
	{
	}

	/// <summary>
	/// What the services keep for the local player.
	/// </summary>
	public static class LocalPlayerData
	{
		public static readonly Dictionary<string, float> achievements = new Dictionary<string, float>();
		public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		public static string cloudDescription = string.Empty;
		public static byte[] cloudData = new byte[0];

		internal static void Log(string text)
		{
			global::AStats.Log("ASocial", text);
		}

		internal static void Save(string description, byte[] data)
		{
			cloudDescription = description;
			cloudData = data;
			Log("cloud save \"" + description + "\", " + data.Length + " bytes");
		}
	}

	public static class PlayGameServices
	{
		public static EventHandler onConnectedToPGSHandler;
		public static EventHandler onConnectionToPGSFailed;
		public static EventHandler onCloudPushSuccessHandler;
		public static EventHandler onCloudLoadNetworkErrorHandler;
		public static EventHandler onLeaderboardScoresRetrievalFailedHandler;
		public static EventHandler<CloudDataLoadedEventArgs> onCloudLoadSuccessHandler;
		public static EventHandler<CloudDataLoadedEventArgs> onCloudLoadSuccessPostConflictResolutionHandler;
		public static EventHandler<CloudConflictEventArgs> onCloudConflictHandler;
		public static EventHandler<RetrievedLeaderboardScoresArgs> onLeaderboardScoresRetrievalCompleteHandler;
		public static EventHandler<RetrievedLeaderboardScoresArgs> onLeaderboardScoresRetrievalCompleteNoDataHandler;

		public static bool IsSignedIn { get; private set; }

		public static void Initialize(bool requireCloud, bool signIn, int features)
		{
			LocalPlayerData.Log("Play Game Services initialized");
			if (signIn)
			{
				SignIn();
			}
		}

		/// <summary>
		/// Signs in the local player; the connection is reported on the next frame.
		/// </summary>
		public static void SignIn()
		{
			NextFrame.Call(() =>
			{
				IsSignedIn = true;
				LocalPlayerData.Log("signed in as the local player");
				Raise(onConnectedToPGSHandler, EventArgs.Empty);
			});
		}

		public static void SignOut()
		{
			// This takes effect at once, but a SignIn still queued sets IsSignedIn back to true
			// when it runs, so SignIn followed by SignOut ends signed in.
			IsSignedIn = false;
			LocalPlayerData.Log("signed out");
		}

		public static void LoadFromCloud()
		{
			// The event carries the stored array itself, so a handler that edits the bytes changes
			// LocalPlayerData.cloudData.
			Raise(onCloudLoadSuccessHandler, new CloudDataLoadedEventArgs(LocalPlayerData.cloudData));
		}

		public static void SaveToCloud(string description, byte[] data)
		{
			LocalPlayerData.Save(description, data);
			Raise(onCloudPushSuccessHandler, EventArgs.Empty);
		}

		public static void SaveOnExit(string description, byte[] data)
		{
			LocalPlayerData.Save(description, data);
		}

		/// <summary>
		/// With a single local copy both sides agree, so the kept data is loaded again.
		/// </summary>
		public static void ResolveConflict(bool useCloud)
		{
			Raise(onCloudLoadSuccessPostConflictResolutionHandler, new CloudDataLoadedEventArgs(LocalPlayerData.cloudData));
		}

		public static void ShowAchievements()
		{
			LocalPlayerData.Log("achievements: " + string.Join(", ", LocalPlayerData.achievements));
		}

		public static void ShowLeaderboards()
		{
			LocalPlayerData.Log("leaderboards: " + string.Join(", ", LocalPlayerData.scores));
		}

		public static void SubmitScore(string leaderboardId, int score)
		{
			LocalPlayerData.scores[leaderboardId] = score;
		}

		public static void UpdateProgress(string achievementId, float percent)
		{
			LocalPlayerData.achievements[achievementId] = percent;
		}

		static void Raise<T>(EventHandler<T> handler, T args)
		{
			if (handler != null)
			{
				handler(null, args);
			}
		}

		static void Raise(EventHandler handler, EventArgs args)
		{
			if (handler != null)
			{
				handler(null, args);
			}
		}
	}

	public static class Amazon
	{
		[Flags]
		public enum GameCircleFeatures
		{
			Achievements = 1,
			Leaderboards = 2,
			Whispersync = 4
		}

		public enum PopUpLocation
		{
			BOTTOM_CENTER
		}

		public static bool bWhispersyncDataLoaded;
		static bool signedIn;

		public static void Init(GameCircleFeatures features, float timeout)
		{
			signedIn = true;
			bWhispersyncDataLoaded = true;
			LocalPlayerData.Log("GameCircle signed in as the local player");
		}

		public static bool IsSignedIn()
		{
			return signedIn;
		}

		public static void SetPopUpLocation(PopUpLocation location)
		{
			LocalPlayerData.Log("GameCircle pop-ups at " + location);
		}

		public static void ShowAchievements()
		{
			PlayGameServices.ShowAchievements();
		}

		public static void ShowLeaderBoards()
		{
			PlayGameServices.ShowLeaderboards();
		}

		public static void SubmitScore(string leaderboardId, int score)
		{
			LocalPlayerData.scores[leaderboardId] = score;
		}

		public static void UpdateProgress(string achievementId, float percent)
		{
			LocalPlayerData.achievements[achievementId] = percent;
		}

		public static void ResolveConflictUsingServerData()
		{
			LocalPlayerData.Log("GameCircle keeps the server data");
		}

		public static void ResolveConflictUsingLocalData(string description, byte[] data)
		{
			LocalPlayerData.Save(description, data);
		}

		public static byte[] GetServerData()
		{
			return LocalPlayerData.cloudData;
		}
	}
}

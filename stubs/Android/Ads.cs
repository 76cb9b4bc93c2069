// Stands in for the ad SDKs: AAds (PlayHaven, ChartBoost, Tapjoy, SponsorPay, gifting, Facebook
// ads, interstitials), the video ads of AdColony and Flurry, and the TrialPay offer wall. Nothing
// has a fill: no video is available, no reward arrives, a shown placement reports no fill and the
// offer wall closes at once. The events are public fields, so a test may raise them itself.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Plugins.AAds
{
	/// <summary>
	/// The failure and close outcomes of AAds.VideoAds.Show, FacebookAds.Show and
	/// TrialPay.OpenOfferwall are queued through NextFrame.Call, so their handlers run on a later
	/// frame and not inside the call. Most other methods only log through AStats.Log. Handlers
	/// always get a null sender. No code here raises the RewardsReceived fields or calls the
	/// onReward, FlurryAds or AdColony callbacks, so a test must invoke them itself to reach reward
	/// paths.
	/// </summary>
	public static class AAds
	{
		public static void Init(GameObject receiver)
		{
			global::AStats.Log("AAds", "Init, messages go to " + receiver.name);
		}

		public static class PlayHaven
		{
			public static void Init(string receiverName)
			{
				global::AStats.Log("PlayHaven", "Init, messages go to " + receiverName);
			}

			public static void RegisterForPushNotifications()
			{
				global::AStats.Log("PlayHaven", "RegisterForPushNotifications");
			}

			public static void ContentRequest(string placement)
			{
				global::AStats.Log("PlayHaven", "ContentRequest " + placement + ": no fill");
			}

			public static void IAPTrackingRequest(string productId, Zenmetor.PlayHavenInterface.PurchaseResult result)
			{
				global::AStats.Log("PlayHaven", "IAPTrackingRequest " + productId + " " + result);
			}

			public static void VgpResolution(global::PlayHaven.PurchaseResolution resolution)
			{
				global::AStats.Log("PlayHaven", "VgpResolution " + resolution);
			}
		}

		public static class ChartBoost
		{
			public static void Init()
			{
				global::AStats.Log("ChartBoost", "Init");
			}

			public static void ShowInterstitial(string location)
			{
				global::AStats.Log("ChartBoost", "ShowInterstitial " + location + ": no fill");
			}
		}

		public static class Tapjoy
		{
			public static void SetUserID(string userId)
			{
				global::AStats.Log("Tapjoy", "SetUserID " + userId);
			}

			public static void Init(string receiverName, IDictionary<string, string> options)
			{
				global::AStats.Log("Tapjoy", "Init, messages go to " + receiverName);
			}
		}
	}

	public class SponsorPayProperties
	{
		public string UserId;
		public IDictionary<string, string> Properties = new Dictionary<string, string>();
	}

	public class VideoAdsProperties
	{
		public string CustomId;
		public IDictionary<string, string> Properties = new Dictionary<string, string>();
	}

	public interface IReward
	{
		string Source { get; }
		string Type { get; }
		int Amount { get; }
		void Confirm();
	}

	/// <summary>
	/// A reward a test hands to a RewardsReceived event.
	/// </summary>
	public class Reward : IReward
	{
		public string Source { get; private set; }
		public string Type { get; private set; }
		public int Amount { get; private set; }

		public Reward(string source, string type, int amount)
		{
			Source = source;
			Type = type;
			Amount = amount;
		}

		public void Confirm()
		{
			global::AStats.Log(Source, "reward " + Amount + " " + Type + " confirmed");
		}
	}

	public class RewardsReceivedEventArgs : EventArgs
	{
		public bool Successful { get; private set; }
		public IEnumerable<IReward> Rewards { get; private set; }

		public RewardsReceivedEventArgs(bool successful, IEnumerable<IReward> rewards)
		{
			Successful = successful;
			Rewards = rewards;
		}
	}

	public enum VideoAdsStatus
	{
		Preloaded,
		Started,
		Finished,
		Failed
	}

	public class VideoAdsStatusChangedEventArgs : EventArgs
	{
		public VideoAdsStatus Status { get; private set; }
		public string Source { get; private set; }
		public bool Completed { get; private set; }
		public string Error { get; private set; }

		public VideoAdsStatusChangedEventArgs(VideoAdsStatus status, string source, bool completed, string error)
		{
			Status = status;
			Source = source;
			Completed = completed;
			Error = error;
		}
	}

	public enum PlacementStatus
	{
		RequestResponse,
		ImpressionRecorded,
		NoFill
	}

	public class PlacementStatusChangedEventArgs : EventArgs
	{
		public string Placement { get; private set; }
		public string Source { get; private set; }
		public PlacementStatus Status { get; private set; }

		public PlacementStatusChangedEventArgs(string placement, string source, PlacementStatus status)
		{
			Placement = placement;
			Source = source;
			Status = status;
		}
	}

	public static class VideoAds
	{
		public static EventHandler<VideoAdsStatusChangedEventArgs> VideoAdStatusChanged;
		public static EventHandler<RewardsReceivedEventArgs> RewardsReceived;

		public static void Init(VideoAdsProperties properties)
		{
			global::AStats.Log("AAds.VideoAds", "Init for " + properties.CustomId);
		}

		/// <summary>
		/// No video is there to show: the next frame reports the zone as failed.
		/// </summary>
		public static void Show(string zone)
		{
			global::AStats.Log("AAds.VideoAds", "Show " + zone + ": no fill");
			// The lambda reads VideoAdStatusChanged when it runs, so a handler added after Show
			// but before the queued call runs still gets the failure, and a handler removed in
			// between does not.
			NextFrame.Call(() => Raise(VideoAdStatusChanged, new VideoAdsStatusChangedEventArgs(VideoAdsStatus.Failed, zone, false, "no fill")));
		}

		/// <summary>
		/// FacebookAds.Show uses this too. An event with no subscriber is skipped.
		/// </summary>
		internal static void Raise<T>(EventHandler<T> handler, T args)
		{
			if (handler != null)
			{
				handler(null, args);
			}
		}
	}

	public static class SponsorPay
	{
		public static EventHandler<RewardsReceivedEventArgs> RewardsReceived;

		public static void Init(SponsorPayProperties properties)
		{
			global::AStats.Log("SponsorPay", "Init for " + properties.UserId);
		}

		public static void QueryRewards()
		{
			global::AStats.Log("SponsorPay", "QueryRewards: none");
		}
	}

	public static class Gifting
	{
		public static EventHandler<RewardsReceivedEventArgs> RewardsReceived;

		public static void Init()
		{
			global::AStats.Log("Gifting", "Init");
		}

		public static void Launch()
		{
			global::AStats.Log("Gifting", "Launch: nothing to show");
		}
	}

	public static class FacebookAds
	{
		public static EventHandler<PlacementStatusChangedEventArgs> PlacementStatusChanged;

		public static void Init()
		{
			global::AStats.Log("FacebookAds", "Init");
		}

		/// <summary>
		/// The next frame reports the placement as unfilled.
		/// </summary>
		public static void Show(string placement)
		{
			global::AStats.Log("FacebookAds", "Show " + placement + ": no fill");
			NextFrame.Call(() => VideoAds.Raise(PlacementStatusChanged, new PlacementStatusChangedEventArgs(placement, "facebook", PlacementStatus.NoFill)));
		}
	}

	public static class Advertising
	{
		public static void ShowInterstitial(string placement)
		{
			global::AStats.Log("Advertising", "ShowInterstitial " + placement + ": no fill");
		}

		public static void LaunchGetFreeCredits()
		{
			global::AStats.Log("Advertising", "LaunchGetFreeCredits: no offers");
		}
	}
}

namespace Zenmetor.VideoAds
{
	public static class VideoAds
	{
		/// <summary>
		/// No video is filled; a test may set it to make Show play one.
		/// </summary>
		public static bool isAvailable;
		public static Action<uint> onReward;
		public static Action onStarted;
		public static Action onFinished;

		public static void Init(params Providers.VideoAdsProvider[] providers)
		{
			foreach (var provider in providers)
			{
				global::AStats.Log("VideoAds", "Init " + provider.name);
			}
		}

		/// <summary>
		/// Plays a video only when one is available: it starts now and finishes on the next frame.
		/// </summary>
		public static void Show()
		{
			if (!isAvailable)
			{
				global::AStats.Log("VideoAds", "Show: no fill");
				return;
			}
			if (onStarted != null)
			{
				onStarted();
			}
			Zenmetor.Plugins.NextFrame.Call(() =>
			{
				if (onFinished != null)
				{
					onFinished();
				}
			});
		}
	}
}

namespace Zenmetor.VideoAds.Providers
{
	public abstract class VideoAdsProvider
	{
		public readonly string name;

		protected VideoAdsProvider(string name)
		{
			this.name = name;
		}
	}

	public class AdColonyProvider : VideoAdsProvider
	{
		public AdColonyProvider(string version, string appId, string zoneId, string userId, string[] zoneIds)
			: base("AdColony " + appId + " for " + userId)
		{
		}
	}

	public class FlurryAdsProvider : VideoAdsProvider
	{
		public FlurryAdsProvider(string apiKey, string adSpace, int count, string userId)
			: base("FlurryAds " + adSpace + " for " + userId)
		{
		}
	}
}

namespace Zenmetor.FlurryAds
{
	public static class FlurryAds
	{
		public static Action onStarted;
		public static Action<uint> onReward;
	}
}

public static class AdColony
{
	public static Action OnVideoStarted;
	public static Action OnVideoFinished;
	public static Action<bool, string, int> OnV4VCResult;

	public static bool IsV4VCAvailable(string zoneId)
	{
		return false;
	}

	public static void ShowVideoAd(string zoneId)
	{
		AStats.Log("AdColony", "ShowVideoAd " + zoneId + ": no fill");
	}
}

namespace Zenmetor
{
	public static class TrialPay
	{
		public static Action onOfferwallClosed;

		public static void Init(string userId, string integrationCode, bool test)
		{
			AStats.Log("TrialPay", "Init for " + userId);
		}

		/// <summary>
		/// The offer wall has no offers and closes on the next frame.
		/// </summary>
		public static void OpenOfferwall()
		{
			AStats.Log("TrialPay", "OpenOfferwall: no offers");
			// The lambda reads onOfferwallClosed only when it runs, so the callback may be
			// assigned right after OpenOfferwall returns.
			Zenmetor.Plugins.NextFrame.Call(() =>
			{
				if (onOfferwallClosed != null)
				{
					onOfferwallClosed();
				}
			});
		}
	}
}

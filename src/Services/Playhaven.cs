using System;
using PlayHaven;
using Zenmetor.PlayHavenInterface;
using PlayHavenSDK = Zenmetor.Plugins.AAds.AAds.PlayHaven;

namespace Services
{
	/// <summary>
	/// Sends game moments to the PlayHaven SDK as content placements. A placement chosen with
	/// SetNextPlayhavenOnGUI waits until the next screen opens (NextPlayhavenOnGUI) and is then
	/// requested once.
	/// </summary>
	public class Playhaven : Service
	{
		private Action _nextOnGUI;

		public void InitPushNotifications()
		{
			PlayHavenSDK.RegisterForPushNotifications();
		}

		public void SetNextPlayhavenOnGUI(Action placement)
		{
			_nextOnGUI = placement;
		}

		public void NextPlayhavenOnGUI()
		{
			Action placement = _nextOnGUI;
			_nextOnGUI = null;
			placement.InvokeEvent();
		}

		public void GameLaunch()
		{
			PlayHavenSDK.ContentRequest("game_launch");
		}

		public void StoreLaunch()
		{
			PlayHavenSDK.ContentRequest("store_launch");
		}

		public void TutorialEnd()
		{
			PlayHavenSDK.ContentRequest("tutorial_end");
		}

		public void OfferwallClosed()
		{
			PlayHavenSDK.ContentRequest("offerwall_closed");
		}

		public void IAPCanceled()
		{
			PlayHavenSDK.ContentRequest("iap_canceled");
		}

		public void InsufficientFundsHC()
		{
			PlayHavenSDK.ContentRequest("insufficient_funds_hc");
		}

		public void MissionSuccess(string missionId, int count)
		{
			PlayHavenSDK.ContentRequest(string.Format("mission_success_{0}_{1}", missionId, count));
		}

		public void MissionFailure(string missionId, int count)
		{
			PlayHavenSDK.ContentRequest(string.Format("mission_failure_{0}_{1}", missionId, count));
		}

		public void SendIapTrackingRequest(string productId, PurchaseResult result)
		{
			PlayHavenSDK.IAPTrackingRequest(productId, result);
		}

		/// <summary>
		/// Answers a virtual-goods promotion with the outcome of the purchase it offered.
		/// </summary>
		public void SendVgpResolutionRequest(PurchaseResolution resolution)
		{
			PlayHavenSDK.VgpResolution(resolution);
		}
	}
}

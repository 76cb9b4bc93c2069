/*
 * Shows rewarded video ads through two providers, muting sound while a video plays and restoring
 * it afterwards. Rewards, finished videos and resuming the app all lead to CheckCurrency, which
 * only asks for partner currency once the play state is loaded. Mail with subject "Currency" or
 * "CVAOffer" is turned into rewards. _watchCVAVideo marks a zone video started by
 * ShowAdColonyVideoAvailableByZone, and only then do the AdColony start and finish callbacks mute,
 * restore and open the wait dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.VideoAds;
using Zenmetor.VideoAds.Providers;
using Zenmetor.SoundManager;
using Zenmetor.FlurryAds;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	public class VideoAds : Service, Zenmetor.Message.ISubscriber, MessageMailReceived.ISubscriber
	{
		private float _volumeMusic = 0;
		private float _volumeSounds = 0;
		private bool _watchCVAVideo = false;

		/// <summary>
		/// Builds the distinct zone keys of all CVA offer references, skipping empty results, for
		/// the provider set up in StartUp.
		/// </summary>
		private IEnumerable<string> FindEndPointZoneIds()
		{
			IList<string> zoneIds = new List<string>();
			var offers = Env.play.reference.GetAll<CVAOfferRef>();
			foreach (var currentOffer in offers)
			{
				string key = Env.ids.FindEndPointZoneId(currentOffer.adColonyZoneIds);
				if (key != string.Empty && !zoneIds.Contains(key))
					zoneIds.Add(key);
			}
			return zoneIds;
		}

		public void Open()
		{
			if (Zenmetor.VideoAds.VideoAds.isAvailable)
			{
				// Log Kontagent AD_CLICKED event when user clicks on the video Ad icon
				Env.kontagent.AD__AD_CLICKED(IsAdColonyVideoAvailableByZone(Env.ids.adColonyZoneID) ? Kontagent.AD_Partners.ADCOLONY : Kontagent.AD_Partners.FLURRYADS);
				// Cleared so that the AdColony callbacks of this general video do not run the CVA
				// handling.
				_watchCVAVideo = false;
				Zenmetor.VideoAds.VideoAds.Show();
			}
		}

		public void Subscribe()
		{
			GameMessenger.Get<MessageMailReceived>().Subscribe(this);
		}

		public void Unsubscribe()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void CheckCurrency()
		{
			if (Env.flags.Has(EnvFlags.PlayStateLoaded))
			{
				Env.play.CheckPartnerCurrency();
			}
		}

		public bool IsAdColonyVideoAvailableByZone(String zone_id)
		{
			return AdColony.IsV4VCAvailable(zone_id);
		}
		
		public void ShowAdColonyVideoAvailableByZone(String zone_id)
		{
			if (IsAdColonyVideoAvailableByZone(zone_id))
			{
				_watchCVAVideo = true;
				AdColony.ShowVideoAd(zone_id);
			}
		}

		public override void StartUp()
		{
			base.StartUp();

			Zenmetor.VideoAds.VideoAds.Init(
				new AdColonyProvider("1.0", Env.ids.adColonyAppID, Env.ids.adColonyZoneID, zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId, FindEndPointZoneIds().ToArray()),
				new FlurryAdsProvider(Env.ids.flurryAdsApiKey, Env.ids.flurryAdsSpaceName, 1, zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId)
			);

			// Each handler is removed before it is added, so calling StartUp again leaves one
			// subscription per event.
			Zenmetor.VideoAds.VideoAds.onReward -= OnReward;
			Zenmetor.VideoAds.VideoAds.onReward += OnReward;
			Zenmetor.VideoAds.VideoAds.onStarted -= OnVideoStarted;
			Zenmetor.VideoAds.VideoAds.onStarted += OnVideoStarted;
			Zenmetor.VideoAds.VideoAds.onFinished -= OnVideoFinished;
			Zenmetor.VideoAds.VideoAds.onFinished += OnVideoFinished;

			FlurryAds.onStarted -= OnFlurryAdsOpen;
			FlurryAds.onStarted += OnFlurryAdsOpen;

			FlurryAds.onReward -= OnFlurryAdsReward;
			FlurryAds.onReward += OnFlurryAdsReward;

			AdColony.OnVideoStarted -= OnAdColonyOpen;
			AdColony.OnVideoStarted += OnAdColonyOpen;

			AdColony.OnV4VCResult -= OnAdColonyReward;
			AdColony.OnV4VCResult += OnAdColonyReward;

			AdColony.OnVideoFinished -= OnAdColonyFinished;
			AdColony.OnVideoFinished += OnAdColonyFinished;

			Subscribe();
			CheckCurrency();
		}

		public override void ShutDown()
		{
			Unsubscribe();

			base.ShutDown();
		}

		public override void OnApplicationPause(bool pause)
		{
			// The server time flag is reset on pause and resume alike; currency is checked only on
			// resume outside gameplay.
			Env.flags.Reset(EnvFlags.HasValidServerTime);
			if (!pause && !Env.flags.Has(EnvFlags.GameplayRunning))
				CheckCurrency();
		}

		private void OnReward(uint amount)
		{
			CheckCurrency();
		}

		private void OnVideoStarted()
		{
			// The levels saved here are what OnVideoFinished restores, so each start must be
			// followed by one finish; a second start before that would save the zeroed levels.
			_volumeMusic = SoundManager.Instance.VolumeMusic;
			_volumeSounds = SoundManager.Instance.VolumeSounds;

			SoundManager.Instance.VolumeMusic = 0;
			SoundManager.Instance.VolumeSounds = 0;
		}

		private void OnVideoFinished()
		{
			CheckCurrency();

			SoundManager.Instance.VolumeMusic = _volumeMusic;
			SoundManager.Instance.VolumeSounds = _volumeSounds;
		}

		public void OnMailReceived(IEnumerable<zenmetor.Telbeto.MailMessage> messages)
		{
			// Nothing is handed to the play state while gameplay is running.
			if (GameplayController.Present) return;
			var currency = messages.Where(m => m.subject == "Currency");
			if (currency.Any())
				Env.play.AddPartnerCurrencyFrom(currency);
			var cvaOffer = messages.Where(m => m.subject == "CVAOffer");
			if (cvaOffer.Any())
				Env.play.AddRewardFrom(cvaOffer);
		}

		public bool IsVideosAvailable()
		{
			return Zenmetor.VideoAds.VideoAds.isAvailable;
		}

		private void OnFlurryAdsOpen()
		{
			Env.kontagent.AD__AD_DISPLAY(Kontagent.AD_Partners.FLURRYADS);
		}

		private void OnFlurryAdsReward(uint amount)
		{
			Env.kontagent.RegisterEndWatchingVideo(Kontagent.AD_Partners.FLURRYADS);
		}

		private void OnAdColonyOpen()
		{
			Env.kontagent.AD__AD_DISPLAY(Kontagent.AD_Partners.ADCOLONY);
			if (_watchCVAVideo)
				OnVideoStarted();
		}

		private void OnAdColonyReward(bool success, string name, int amount)
		{
			if (success)
			{
				Env.kontagent.RegisterEndWatchingVideo(Kontagent.AD_Partners.ADCOLONY);
			}
		}

		private void OnAdColonyFinished()
		{
			if (_watchCVAVideo)
			{
				CVAOfferDialog.Create(null, CVAOfferDialog.DialogType.WAIT);
				OnVideoFinished();
			}
			// The flag is cleared whatever the branch, so the next AdColony video counts as a CVA
			// video only if started again through ShowAdColonyVideoAvailableByZone.
			_watchCVAVideo = false;
		}
	}
}

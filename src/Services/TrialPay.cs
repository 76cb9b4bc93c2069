/*
 * Opens an offerwall with sound muted behind a modal wait dialog and, once the wall closes, hides
 * the dialog, triggers currency checks and restores the saved volumes.
 */
using UnityEngine;
namespace Services
{
	public class TrialPay : Service
	{
		private float _volumeMusic = 0;
		private float _volumeSounds = 0;

		public void Open()
		{
			// Levels are saved before muting so OnOfferwallClosed can put them back.
			_volumeMusic = Zenmetor.SoundManager.SoundManager.Instance.VolumeMusic;
			_volumeSounds = Zenmetor.SoundManager.SoundManager.Instance.VolumeSounds;

			Zenmetor.SoundManager.SoundManager.Instance.VolumeMusic = 0;
			Zenmetor.SoundManager.SoundManager.Instance.VolumeSounds = 0;

			Zenmetor.ContractKiller3.DialogWait.ShowModal();
			Zenmetor.TrialPay.OpenOfferwall();
		}

		public override void StartUp()
		{
			base.StartUp();
			Zenmetor.TrialPay.Init(zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId, Env.ids.trialPayIntegrationCode, false);
			// Removing before adding keeps a repeated StartUp from attaching the close handler
			// twice.
			Zenmetor.TrialPay.onOfferwallClosed -= OnOfferwallClosed;
			Zenmetor.TrialPay.onOfferwallClosed += OnOfferwallClosed;
		}

		private void OnOfferwallClosed()
		{
			Zenmetor.ContractKiller3.DialogWait.HideModal();
			Env.videoAds.CheckCurrency();
			Env.playhaven.OfferwallClosed();

			Zenmetor.SoundManager.SoundManager.Instance.VolumeMusic = _volumeMusic;
			Zenmetor.SoundManager.SoundManager.Instance.VolumeSounds = _volumeSounds;
		}
	}
}

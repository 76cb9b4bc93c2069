/*
 * Rate-me dialog. Rating or declining reports the choice to Env.play and destroys the dialog, and
 * rating also launches the rating flow. Remind-later only destroys the dialog, without reporting
 * anything.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class RateMeDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/RateMeDialog";

		public static RateMeDialog Create()
		{
			var rateMeDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as RateMeDialog;

			rateMeDialog.Init();

			return rateMeDialog;
		}

		public void OnRateTapped ()
		{
			OnRatedOrDenied();

			AIAP_Wrapper.Instance.LaunchRateGame();
		}

		public void OnRemindTapped ()
		{
			Destroy();
		}

		public void OnDontRemindTapped ()
		{
			OnRatedOrDenied();
		}

		private void OnRatedOrDenied ()
		{
			Env.play.OnRatedOrDeniedButtonPressed();

			Destroy();
		}

	}
}

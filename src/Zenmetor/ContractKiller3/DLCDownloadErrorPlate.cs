/*
 * Error plate that latches a retry press; DLCDownloadManager shows it, clears the flag through
 * Init and polls RetryPressed each frame.
 */
using UnityEngine;

using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
	public class DLCDownloadErrorPlate : MonoBehaviour
	{
		private bool _retryPressed;


		public bool RetryPressed { get { return _retryPressed; } }



		public void Init()
		{
			_retryPressed = false;
		}

		public void SetVisible( bool visible )
		{
			gameObject.SetActive( visible );
		}

		public void OnRetryPressed()
		{
			_retryPressed = true;
		}
	}
}

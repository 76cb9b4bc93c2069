/*
 * Opens the pause dialog on a pause input and freezes game time by pushing a zero time scale. The
 * dialog's close callback pops that scale and sends a pause-finished message. The _active flag
 * stops a second pause input from pushing another scale while the dialog is open. Update also
 * turns the one-shot Env.pauseAction request into opening or resuming.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PauseHandler : MonoBehaviour, Message.ISubscriber, MessageInput.ISubscriber
	{
		private PauseDialog _pauseDialog;

		private bool _active;

		#region Monobehaviour

		private void Start()
		{
			_pauseDialog = PauseDialog.Create(OnClose, Env.play.rules.gameState.gameSettingsData);

			GameMessenger.Get<MessageInput>().Subscribe(this);

			// The dialog is created once, at start, and stays hidden until a pause input arrives.
			_pauseDialog.Hide();

			_active = false;
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		#endregion 

		#region Message.ISubscriber 

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			if (pressed && inputType == MessageInput.Type.Pause && _pauseDialog != null && !_active)
			{
				// OnClose pops this scale, so each push must be matched by exactly one close.
				Env.playTime.PushTimeScale(0f);
				_pauseDialog.Show();
				_active = true;
				GameMessenger.Get<MessagePauseStarted>().Send();
			}
		}
    	


		#endregion 

		#region Private 

		private void OnClose()
		{
			_active = false;

			Env.playTime.PopTimeScale();
			
			GameMessenger.Get<MessagePauseFinished>().Send();
		}
        

		#endregion

		// Update is called once per frame
		void Update () {
			// Env.pauseAction is cleared after each use. When Env.isPause is true the dialog
			// opens; Show then sets it false, so the next request resumes instead.
			if(Env.isPause && Env.pauseAction) {
				OnInput(MessageInput.Type.Pause, true);
				Env.pauseAction = false;
			}
            else if (!Env.isPause && Env.pauseAction) {
                _pauseDialog.OnResumeClicked();
                Env.pauseAction = false;
            }
		}
	}
}

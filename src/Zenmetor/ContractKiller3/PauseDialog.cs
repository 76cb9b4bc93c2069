/*
 * Modal pause dialog built from a prefab by Create. Create stores a close callback, fills the
 * settings selectors, hides the forfeit button when the tutorial asks, and calls Init. Init writes
 * the mission objective text and starts a typing animation on it. Show subscribes to mission-time
 * messages, pauses music and clears Env.isPause; Hide resumes music and drops every subscription.
 * Resuming, confirming a forfeit and the mission timer running out all hide the dialog and then
 * invoke the close callback. A forfeit also sends an Exit input message.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	public class PauseDialog : ModalDialogContent, Message.ISubscriber, MessageMissionTimeRemaining.ISubscriber
	{
		private const string RESOURCE_PATH = "GUI/HUD/Prefabs/PauseDialog";
		public SettingsSelectors SettingsSelectors;
		public GameObject ButtonExit;
		public LabelLocalization ObjectiveLabel;

		/// <summary>
		/// Set once in Create and invoked after each hide made through Close or a confirmed
		/// forfeit.
		/// </summary>
		private Action _onClose;

		public static PauseDialog Create(Action onClose, GameSettingsData settings)
		{
			var pauseDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PauseDialog;

			pauseDialog._onClose = onClose;
			pauseDialog.SettingsSelectors.Init(settings);
			pauseDialog.ButtonExit.gameObject.SetActive(!TutorialProps.HideForfeitInPause);
			pauseDialog.Init();

			return pauseDialog;
		}

		public void OnForfeitClicked()
		{
			StandardDialog.CreateYesNo(Strings.GetString("LID_QUIT_CONFIRMATION_TITLE"), Strings.GetString("LID_QUIT_CONFIRMATION_MESSAGE"), OnForfeitConfirmed, null);
		}

		public void OnForfeitConfirmed()
		{
			// Hide runs first, so music resumes and subscriptions end before the close callback
			// and the exit message.
			Hide();
			LangUtils.InvokeEvent(_onClose);

			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Exit, true);
		}

		public void OnResumeClicked()
		{
			// Resume sets Env.isPause to true and Show sets it to false; PauseHandler's Update
			// reads the flag to decide whether the next pause request opens the dialog or resumes
			// the game.
			Env.isPause = true;	
			Env.kontagent.NAV__NAVIGATION("gameplay");
			Close();
		}

		public void OnMissionTimeRemaining(int time)
		{
			// Only a negative remaining time closes the dialog; zero leaves it open.
			if (time < 0)
			{
				Close();
			}
		}

		private void Close()
		{
			Hide();
			LangUtils.InvokeEvent(_onClose);
		}

		private static string NumberToString(int number, int zeroSign)
		{
			if (number < 0)
				return number.ToString();

			if (number > 0)
				return "+" + number;

			return (zeroSign > 0 ? "+" : "-") + number;
		}

		#region HIDEABLE 

		public override void Init()
		{
			base.Init();

			// PVP missions get one fixed text; other missions format the objective's pause message
			// with an argument chosen by the objective type.
			if (PrototypeGame.Mission.IsPVP)
			{
				ObjectiveLabel.nonLocalizedText = Strings.GetString("LID_OBJECTIVE_PVP");
			}
			else
			{
				MissionRef mission = PrototypeGame.Mission.Ref;
				switch (PrototypeGame.Mission.Ref.objective)
				{
				case ObjectiveType.DestroyObject:
					// Destroy-object objectives show their parameter as a separated price string.
					string price = ObjectiveDestroyObject.GetSeparatedPrice(PrototypeGame.Mission.Ref.objective_parameter);
					ObjectiveLabel.nonLocalizedText = string.Format(LocalizationHelper.ToLocalizedStringPauseMessage(mission.objective), price);
                    break;
				case ObjectiveType.KillBoss:
				case ObjectiveType.KillBossOnly:
				case ObjectiveType.KillMinionsThenBoss:
				case ObjectiveType.KillBossThenMinions:
				case ObjectiveType.KillBossWithHeadshot:
					// Every boss objective fills the message with the boss's localized name.
					ObjectiveLabel.nonLocalizedText = string.Format(LocalizationHelper.ToLocalizedStringPauseMessage(mission.objective), Strings.GetString(PrototypeGame.Mission.Ref.lid_boss_name));
                    break;
				case ObjectiveType.PlantBomb:
					ObjectiveLabel.nonLocalizedText = string.Format(LocalizationHelper.ToLocalizedStringPauseMessage(mission.objective), PrototypeGame.Mission.Ref.objective_parameter);
                    break;
				default:
					// Remaining objective types use the message as it is, with no format
					// arguments.
					ObjectiveLabel.nonLocalizedText = LocalizationHelper.ToLocalizedStringPauseMessage(mission.objective);
                    break;
				}
			}
			
			var typingAnimation = ObjectiveLabel.gameObject.AddMissingComponent<Zenmetor.UIAnimation.UIAnimationTypingTextWithSticking>();
            typingAnimation.Setup(0.4f, 0.2f, 0.5f, 1f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).ForcePlay();
        }

		public override void Show()
		{
			base.Show();

			Env.kontagent.NAV__NAVIGATION("pause");

			// The subscription exists only while the dialog is shown, which is what lets
			// OnMissionTimeRemaining close it.
			GameMessenger.Get<MessageMissionTimeRemaining>().Subscribe(this);

            // Only music is paused, and Hide resumes it with the same 0.2 value.
            SoundManager.SoundManager.Instance.PauseSoundSystem(0.2f, SoundManager.AudioType.Music);

			Env.isPause = false;
		}

		public override void Hide()
		{
			SoundManager.SoundManager.Instance.ResumeSoundSystem(0.2f, SoundManager.AudioType.Music);
			GameMessenger.UnsubscribeFromAll(this);

			base.Hide();
		}

		#endregion 
	}
}

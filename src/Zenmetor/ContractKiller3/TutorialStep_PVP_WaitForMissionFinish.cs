namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// This step corresponds to tutorial messages PVP mission description and first enemies killed message
	/// </summary>
	public class TutorialStep_PVP_WaitForMissionFinish : TutorialStep_WaitForLevelFinished,
		LevelLoadedMessage.ISubscriber, Message.ISubscriber
		, TutorialHUDStartedMessage.ISubscriber
	{
		/// <summary>
		/// Counted on each death but never read by this step.
		/// </summary>
		private int _enemiesKilled;

        public TutorialStep_PVP_WaitForMissionFinish()
		{
        }

		protected override void OnStart()
		{
            base.OnStart();

            // Both subscriptions come after base start, and each handler removes itself after its
            // first call.
            GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);
            GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
			GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);
            base.OnFinish();
		}


		#region ISubscriber methods

		// Shared actions for all tutorial missions.
		public void OnTutorialHUDStarted(TutorialHUD thud)
		{
			ShowAll();
			HideConsumables();
			// Unsubscribe here to do not receive message when second player is finishing tutorial.
			// Otherwise we may processed one method OnTutorialHUDStarted twice and we may forgot to remove
			// message subscription properly.
			GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
		}

		public void OnLevelLoaded()
		{
			Env.kontagent.tutorial.Process(TutorialAnalytics.Step.TPVP_START);
			StoryDialog.Create("LID_STORY_PVP_KILL_ALL_TITLE", "LID_STORY_PVP_KILL_ALL_TEXT");
			// Unsubscribed after the first load so the story dialog and TPVP_START appear once.
			GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);
		}

		#endregion

        protected override void OnUnitDied()
		{
			_enemiesKilled++;
        }

        protected override void OnGameplayFinished()
        {
            // The tutorial step is set to Complete when gameplay ends, before the result dialog is
            // closed.
            Env.play.SetTutorialStep(Game.Server.TutorialData.Step.Complete);
        }

		protected override void OnResultDialogClosed()
		{
			Env.kontagent.tutorial.Process(TutorialAnalytics.Step.TPVP_FINISH);
		}
	}
}

/*
 * Waits for mission 003 to finish with every HUD element except consumables. It also listens for
 * boss-tagged and objective-result messages. The first tag shows the tagged message and reports
 * T3_TARGET_TAGGED; a BossKilled result reports T3_TARGET_KILLED. Gameplay end and result dialog
 * closing report T3_VICTORY and T3_FINISH, and OnFinish removes both extra subscriptions before
 * the base cleanup.
 */
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial message:
    /// You've tagged the target! Your team knows where he is, but have to survive the attack!
    /// </summary>
    public class TutorialStep_Mission_003_Finish : TutorialStep_WaitForLevelFinished,
        Message.ISubscriber, MessageBossTagged.ISubscriber, MessageObjectiveResult.ISubscriber
    {
        private bool _bossWasTagged;

        public TutorialStep_Mission_003_Finish()
        {
        }

        protected override void OnStart()
        {
            base.OnStart();

            ShowAll();
            HideConsumables();

            // Reset before subscribing, so a step started again shows the tagged message anew.
            _bossWasTagged = false;
            GameMessenger.Get<MessageBossTagged>().Subscribe(this);
            GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            GameMessenger.Get<MessageBossTagged>().Unsubscribe(this);
            GameMessenger.Get<MessageObjectiveResult>().Unsubscribe(this);

            base.OnFinish();
        }

        #region ISubscriber methods

        public void OnBossTagged()
        {
            // Only the first tag in the step shows the message and reports analytics; repeated tag
            // messages are ignored.
            if (!_bossWasTagged)
            {
                hud.Message.ShowLocalized("LID_TM_BOSS_TAGGED");
                _bossWasTagged = true;

                Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T3_TARGET_TAGGED);
            }
        }

        public void OnObjectiveResult(ObjectiveResult result)
        {
            // Other objective results are ignored.
            if (result == ObjectiveResult.BossKilled)
            {
                Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T3_TARGET_KILLED);
            }
        }

        protected override void OnGameplayFinished()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T3_VICTORY);
        }

        protected override void OnResultDialogClosed()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T3_FINISH);
        }

        #endregion
    }
}

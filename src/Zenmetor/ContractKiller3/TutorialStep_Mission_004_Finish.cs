namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial message:
    /// If your friends are alive reward them with money.
    /// Completed the level
    /// </summary>
    public class TutorialStep_Mission_004_Finish : TutorialStep_WaitForLevelFinished
    {
        public TutorialStep_Mission_004_Finish()
        {
        }

        /// <summary>
        /// Reveals the knife button on top of the normal HUD for the rest of the mission.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            ShowAll();
            HideConsumables();
            ShowAndUnlock(TutorialElements.ItemType.KnifeButon);
        }

        protected override void OnResultDialogClosed()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T4_FINISH);
        }
    }
}

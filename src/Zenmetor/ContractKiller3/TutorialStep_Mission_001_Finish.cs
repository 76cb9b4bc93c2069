/*
 * Waits for tutorial level 001 to finish while showing the message LID_TM_FINISH_MISSION. Only the
 * fire, zoom, cover and change-cover controls are usable. Gameplay end reports T1_VICTORY and
 * hides the message; closing the result dialog reports T1_FINISH.
 */
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial message: Complete the mission
    /// </summary>
    public class TutorialStep_Mission_001_Finish : TutorialStep_WaitForLevelFinished
    {
        public TutorialStep_Mission_001_Finish()
        {
        }

        protected override string Text()
        {
            return "LID_TM_FINISH_MISSION";
        }

        protected override void OnStart()
        {
            base.OnStart();

            // HideAll runs before the ShowAndUnlock calls, so these five controls are the only
            // ones restored.
            HideAll();
            ShowAndUnlock(TutorialElements.ItemType.Fire);
            ShowAndUnlock(TutorialElements.ItemType.ZoomButton);
            ShowAndUnlock(TutorialElements.ItemType.CoverButton);
            ShowAndUnlock(TutorialElements.ItemType.ChangeCoverLeft);
            ShowAndUnlock(TutorialElements.ItemType.ChangeCoverRight);

            hud.Message.Show(LocalizedText);
        }

        protected override void OnGameplayFinished()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T1_VICTORY);
            hud.Message.Hide();
        }

        protected override void OnResultDialogClosed()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T1_FINISH);
        }

        /// <summary>
        /// Left empty, so unit deaths trigger nothing in this step.
        /// </summary>
        protected override void OnUnitDied()
        {
        }
    }

}

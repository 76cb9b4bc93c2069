/*
 * Waits for the challenge mission to finish with the HUD shown except consumables and weapon
 * switch. It reports TCHAL_FINISH when the result dialog closes.
 */
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step waits for the challenge mission to finish.
    /// </summary>
    public class TutorialStep_Mission_1001_Finish : TutorialStep_WaitForLevelFinished
    {
        public TutorialStep_Mission_1001_Finish()
        {
        }

        protected override void OnStart()
        {
            base.OnStart();

            ShowAll();
            HideConsumables();
            HideWeaponSwitch();
        }

        protected override void OnResultDialogClosed()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.TCHAL_FINISH);
        }
    }

}

/*
 * Waits for mission 002 to finish with the HUD shown except consumables and weapon switch. It
 * reports T2_VICTORY at gameplay end and T2_FINISH when the result dialog closes.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial message: Well done
    /// </summary>
    public class TutorialStep_Mission_002_Finish : TutorialStep_WaitForLevelFinished
    {
        public TutorialStep_Mission_002_Finish()
        {
        }

        protected override void OnStart()
        {
            base.OnStart();

            ShowAll();
            HideConsumables();
            HideWeaponSwitch();
        }

        protected override void OnGameplayFinished()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T2_VICTORY);
        }

        protected override void OnResultDialogClosed()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T2_FINISH);
        }
    }
}

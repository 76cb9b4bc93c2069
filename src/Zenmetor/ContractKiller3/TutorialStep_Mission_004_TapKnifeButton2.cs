/*
 * Knife-button step that reports T4_KNIFE_SELECTED2 before the base finish logic runs.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_Mission_004_TapKnifeButton2 : TutorialStep_TapKnifeButton
    {
        public TutorialStep_Mission_004_TapKnifeButton2()
            :base()
        {
        }
        
        protected override void OnFinish()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T4_KNIFE_SELECTED2);
            base.OnFinish();
        }
    }
}

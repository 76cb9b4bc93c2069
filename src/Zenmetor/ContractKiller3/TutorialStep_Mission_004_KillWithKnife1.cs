/*
 * Knife-kill step with the first throw message. It reports T4_FIRST_GUARD_KILLED before the base
 * unsubscribes from unit deaths.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_Mission_004_KillWithKnife1 : TutorialStep_KillWithKnife
    {
        public TutorialStep_Mission_004_KillWithKnife1()
            :base("LID_TM_THROW_KNIFE_1")
        {
        }

        protected override void OnFinish()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T4_FIRST_GUARD_KILLED);
            base.OnFinish();
        }
    }
}

/*
 * Mission 004 launcher step. It reports T4_START in OnFinish, once the level has loaded, before
 * the base unsubscribes.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to level 004
    /// </summary>
    public class TutorialStep_Mission_004 : TutorialStep_Mission
    {
        public TutorialStep_Mission_004()
            : base(TutorialData.Step.Mission_004, "tutorial_mission_004")
        {
        }

        protected override void OnFinish()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T4_START);
            base.OnFinish();
        }
    }

}

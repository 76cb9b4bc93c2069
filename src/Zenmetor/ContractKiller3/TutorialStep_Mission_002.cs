/*
 * Mission 002 launcher step. It reports T2_START in OnFinish, after the level has loaded, before
 * the base unsubscribes.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to level 002
    /// </summary>
    public class TutorialStep_Mission_002 : TutorialStep_Mission
    {
        public TutorialStep_Mission_002()
            : base(TutorialData.Step.Mission_002, "tutorial_mission_002")
        {
        }

        protected override void OnFinish()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T2_START);
            base.OnFinish();
        }
    }
}

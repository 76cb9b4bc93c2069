/*
 * Starts tutorial mission 001 through the shared mission step and reports T1_START.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to level 001
    /// </summary>
    public class TutorialStep_Mission_001 : TutorialStep_Mission
    {
        public TutorialStep_Mission_001()
            : base(TutorialData.Step.Mission_001, "tutorial_mission_001")
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Reported after base.OnStart, so the analytics step follows the call that starts the
            // game.
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T1_START);
        }

        protected override void OnFinish()
        {
            base.OnFinish();
        }
    }
}

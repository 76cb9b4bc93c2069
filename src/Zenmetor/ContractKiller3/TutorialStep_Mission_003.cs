/*
 * Mission 003 launcher step. It reports T3_START right after base.OnStart has started the game.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to level 003
    /// </summary>
    public class TutorialStep_Mission_003 : TutorialStep_Mission
    {
        public TutorialStep_Mission_003()
            : base(TutorialData.Step.Mission_003, "tutorial_mission_003")
        {
        }

        protected override void OnStart()
        {
            base.OnStart();
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T3_START);
        }
    }
}

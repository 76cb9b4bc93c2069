/*
 * Mission 005 launcher step. It reports T5_START in OnFinish, after the level has loaded.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// This step corresponds to level 005
	/// </summary>
	public class TutorialStep_Mission_005 : TutorialStep_Mission
	{
		public TutorialStep_Mission_005()
			: base(TutorialData.Step.Mission_005, "tutorial_mission_005")
		{
		}

        protected override void OnFinish()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T5_START);
            base.OnFinish();
        }
	}
}

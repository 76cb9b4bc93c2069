/*
 * Launcher for the PVP challenge mission. It reports TCHAL_START in OnFinish, after the level has
 * loaded.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// This step corresponds to PvP level 001
	/// </summary>
	public class TutorialStep_Mission_1001 : TutorialStep_Mission
	{
		public TutorialStep_Mission_1001()
			: base(TutorialData.Step.Mission_1001, "tutorial_mission_1001")
		{
		}

		protected override void OnFinish()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.TCHAL_START);
            base.OnFinish();
        }
	}
}

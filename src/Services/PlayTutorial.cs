using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{
	/// <summary>
	/// Records a tutorial step locally and on the server.
	/// </summary>
	public static class PlayTutorial
	{
		public static void SetStep(PlayRules rules, TutorialData.Step step)
		{
			rules.SetTutorialStep(step);
			Env.cgs.SendCmd_setTutorialStep(new Cmd_setTutorialStep.Request.Parameters { step = step },
				response => GlobalLogger.Info("Tutorial step {0} saved", step));
		}
	}
}

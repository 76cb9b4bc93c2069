namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class PlayRulesTutorial
	{
		/// <summary>
		/// Records the step the tutorial continues from.
		/// </summary>
		public static void SetStep(PlayRules rules, TutorialData.Step step)
		{
			rules.gameState.TutorialData.step = step;
		}
	}
}

using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Services
{
	/// <summary>
	/// Asks for a store rating once after a won mission, back in the menu, unless the player has
	/// already rated or declined, or is still in the tutorial.
	/// </summary>
	public class RateMe : Service
	{
		public const string MenuLevel = "Menu";

		public override void Update()
		{
			base.Update();
			if (ShouldAsk())
			{
				Env.staticData.RateMeShowed = true;
				RateMeDialog.Create();
			}
		}

		private bool ShouldAsk()
		{
			return Env.flags.Has(EnvFlags.GameStarted)
				&& !Env.flags.Has(EnvFlags.GameplayRunning)
				&& Env.staticData.LastMissionCompleted
				&& !Env.staticData.RateMeShowed
				&& Env.tutorial == null
				&& !Env.play.rules.gameState.RatedOrDenied
				&& Application.loadedLevelName == MenuLevel;
		}
	}
}

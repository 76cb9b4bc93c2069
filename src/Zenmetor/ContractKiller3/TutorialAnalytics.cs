using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The tutorial funnel: each step is reported once. While a mission runs on a device whose
	/// quality disables runtime analytics, steps wait in a queue until TryProcessQueue.
	/// </summary>
	public class TutorialAnalytics
	{
		public enum Step
		{
			T1_START, T1_VICTORY, T1_FINISH,
			T2_START, T2_WAVE1_KILLED, T2_VICTORY, T2_FINISH,
			T3_START, T3_TARGET_TAGGED, T3_TARGET_KILLED, T3_VICTORY, T3_FINISH,
			T4_START, T4_KNIFE_SELECTED1, T4_FIRST_GUARD_KILLED, T4_KNIFE_SELECTED2, T4_SECOND_GUARD_KILLED,
			T4_MOVED_FORWARD, T4_BOMB_PLANTED, T4_FINISH,
			T5_START, T5_ROCKET, T5_FINISH,
			TCHAL_START, TCHAL_FINISH,
			TPVP_START, TPVP_FINISH,
			TUI_PVP, TUI_PVP_FIND_OPPONENT, TUI_TC_COLLECT,
			TUTORIAL_COMPLETED,
		}

		readonly Services.Kontagent _kontagent;
		readonly HashSet<Step> _processed = new HashSet<Step>();
		readonly Queue<Step> _queue = new Queue<Step>();

		public TutorialAnalytics(Services.Kontagent kontagent)
		{
			_kontagent = kontagent;
		}

		public void Process(Step step)
		{
			if (!_processed.Add(step))
			{
				return;
			}
			_queue.Enqueue(step);
			if (!(GameplayController.isGameplayActive && Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics))
			{
				TryProcessQueue();
			}
		}

		public void TryProcessQueue()
		{
			while (_queue.Count > 0)
			{
				_kontagent.Log("TUTORIAL", _queue.Dequeue().ToString(), string.Empty, string.Empty, null);
			}
		}
	}
}

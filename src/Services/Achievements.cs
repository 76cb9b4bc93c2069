using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Collects achievement events during play; Flush hands them to the rules and the server and
	/// then reports every achievement's progress to the platform's game services.
	/// </summary>
	public class Achievements : Service
	{
		private readonly List<KeyValuePair<AchievementRef.Type, string>> _pending = new List<KeyValuePair<AchievementRef.Type, string>>();

		public void Process(AchievementRef.Type type, string data = null)
		{
			_pending.Add(new KeyValuePair<AchievementRef.Type, string>(type, data));
		}

		public void Flush()
		{
			if (_pending.Count == 0)
			{
				return;
			}
			foreach (KeyValuePair<AchievementRef.Type, string> achievement in _pending.ToArray())
			{
				Env.play.ProcessAchievement(achievement.Key, achievement.Value);
			}
			_pending.Clear();
			UpdateAllAchievements();
		}

		/// <summary>
		/// Reports the progress of every achievement, as a percentage of its count.
		/// </summary>
		public void UpdateAllAchievements()
		{
			if (!Env.flags.Has(EnvFlags.PlayStateLoaded))
			{
				return;
			}
			var progress = Env.play.rules.gameState.PlayerData.Achievements;
			foreach (AchievementRef achievement in Env.play.reference.GetAll<AchievementRef>())
			{
				int count;
				if (progress.TryGetValue(achievement.id, out count) && achievement.count > 0)
				{
					ASocial_Wrapper.Instance.AndroidGameServices.UpdateAchievementProgress(achievement.id, 100f * count / achievement.count);
				}
			}
		}

		public void ShowAchievements()
		{
			ASocial_Wrapper.Instance.AndroidGameServices.ShowAchievements();
		}
	}
}

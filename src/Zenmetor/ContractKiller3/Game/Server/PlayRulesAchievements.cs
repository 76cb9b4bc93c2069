/*
 * Counts achievement progress in PlayerData.Achievements, keyed by achievement id.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Achievement progress: each matching event counts once, up to the achievement's count.
	/// </summary>
	public static class PlayRulesAchievements
	{
		public static void ProcessAchievement(PlayRules rules, AchievementRef.Type type, string data)
		{
			var progress = rules.gameState.PlayerData.Achievements;
			foreach (AchievementRef achievement in rules.reference.GetAll<AchievementRef>())
			{
				// Empty achievement data matches every event of its type; otherwise data must
				// match exactly.
				if (achievement.type == type && (string.IsNullOrEmpty(achievement.data) || achievement.data == data))
				{
					int count;
					// A missing id leaves count at 0, so the first match stores 1; at 3 of 3
					// nothing changes.
					progress.TryGetValue(achievement.id, out count);
					if (count < achievement.count)
					{
						progress[achievement.id] = count + 1;
					}
				}
			}
		}

		public static void ResetAchievements(PlayRules rules)
		{
			rules.gameState.PlayerData.Achievements.Clear();
		}
	}
}

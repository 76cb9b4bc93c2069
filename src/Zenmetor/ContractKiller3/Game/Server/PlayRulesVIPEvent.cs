using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// VIP events: winning an event's mission starts it for duration_hours; HC spent meanwhile
	/// earns its rewards, which wait in PendingVIPEventRewards until the server verifies them.
	/// </summary>
	public static class PlayRulesVIPEvent
	{
		public static void CheckForVIPEventsForMission(PlayRules rules, MissionRef mission, DateTime now)
		{
			RefreshVIPEvent(rules);
			if (GetCurrentVIPEvent(rules) != null)
			{
				return;
			}
			VIPEventRef vipEvent = rules.reference.GetAll<VIPEventRef>().Find(e => e.mission_id == mission.id);
			if (vipEvent != null)
			{
				PlayerData data = rules.gameState.PlayerData;
				data.CurrentVIPEventId = vipEvent.id;
				data.CurrentVIPEventHCSpent = 0;
				data.GivenVIPEventRewards.Clear();
				rules.AddWatchdogItem(vipEvent.id, now.AddHours(vipEvent.duration_hours));
			}
		}

		/// <summary>
		/// Ends the current event once its timer has run out.
		/// </summary>
		public static void RefreshVIPEvent(PlayRules rules)
		{
			PlayerData data = rules.gameState.PlayerData;
			if (data.CurrentVIPEventId == null)
			{
				return;
			}
			WatchdogItem timer = rules.GetWatchdogItem(data.CurrentVIPEventId);
			if (timer == null || timer.ExpirationTime <= Env.serverTime.UtcNow)
			{
				rules.RemoveWatchdogItems(data.CurrentVIPEventId);
				data.CurrentVIPEventId = null;
				data.CurrentVIPEventHCSpent = 0;
			}
		}

		public static VIPEventRef GetCurrentVIPEvent(PlayRules rules)
		{
			return rules.reference.Find<VIPEventRef>(rules.gameState.PlayerData.CurrentVIPEventId);
		}

		public static int GetCurrentVIPEventHCSpent(PlayRules rules)
		{
			return rules.gameState.PlayerData.CurrentVIPEventHCSpent;
		}

		public static void GiveReward(PlayRules rules, VIPEventRewardRef reward)
		{
			rules.gameState.PlayerData.GivenVIPEventRewards.Add(reward.id);
			rules.GiveReward(reward, Env.serverTime.UtcNow);
		}

		/// <summary>
		/// Counts HC spent in the running event and queues each reward whose goal is reached.
		/// </summary>
		public static void UpdateVIPEventState(PlayRules rules, int hcSpent)
		{
			RefreshVIPEvent(rules);
			VIPEventRef vipEvent = GetCurrentVIPEvent(rules);
			if (vipEvent == null)
			{
				return;
			}
			PlayerData data = rules.gameState.PlayerData;
			data.CurrentVIPEventHCSpent += hcSpent;
			foreach (VIPEventRewardRef reward in vipEvent.rewards)
			{
				if (reward.hc_goal <= data.CurrentVIPEventHCSpent &&
				    !data.GivenVIPEventRewards.Contains(reward.id) &&
				    !data.PendingVIPEventRewards.Contains(reward.id))
				{
					data.PendingVIPEventRewards.Add(reward.id);
				}
			}
		}
	}
}

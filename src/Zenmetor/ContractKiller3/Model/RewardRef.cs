using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class RewardRef : EntityRef
	{
		public int sc;
		public int hc;
		public int tc;
		public int vp;
		public int xp;
		/// <summary>The PvP event points a duel with this reward gives while an event runs.</summary>
		public int ap;
		public List<string> store_item_ids = new List<string>();
	}

	/// <summary>
	/// A PvP event reward for a final place from place_from to place_to, or for reaching score.
	/// </summary>
	public class PVPEventRewardRef : RewardRef
	{
		public long place_from;
		public long place_to;
		public long score;
	}

	/// <summary>
	/// A VIP event reward, earned once hc_goal HC is spent during the event.
	/// </summary>
	public class VIPEventRewardRef : RewardRef
	{
		public int level;
		public int hc_goal;
	}

	/// <summary>
	/// Its id is the event's leaderboard name. It runs in rounds of duration_hours, counted from
	/// the Unix epoch.
	/// </summary>
	public class PVPEventRef : EntityRef
	{
		public int duration_hours;
		public List<PVPEventRewardRef> rewards = new List<PVPEventRewardRef>();
	}

	/// <summary>
	/// Starts when mission_id is won and lasts duration_hours; rewards ascend by hc_goal.
	/// </summary>
	public class VIPEventRef : EntityRef
	{
		public string mission_id;
		public int duration_hours;
		public List<VIPEventRewardRef> rewards = new List<VIPEventRewardRef>();
	}

	public class PlayerLevelRef : EntityRef
	{
		public int level_index;
		public int level_experience;
		public RewardRef level_reward;
		public List<int> pvp_find_prices_int = new List<int>();
	}

	/// <summary>
	/// Unlocked after count matching events of its type; data, when set, must match the event's.
	/// </summary>
	public class AchievementRef : EntityRef
	{
		public enum Type
		{
			GainLevel,
			KillBoss,
			WinPVP,
			CompleteContract,
			CompleteChallenge,
			CompleteTutorial
		}

		public Type type;
		public string data;
		public int count;
	}
}

using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The player's whole progress, kept by the server and sent to the client as JSON.
	/// </summary>
	public class GameState
	{
		/// <summary>Format of this state; see GameStateVersioning.</summary>
		public int version;
		public InventoryRef Inventory = new InventoryRef();
		public PlayerData PlayerData = new PlayerData();
		public GameSettingsData gameSettingsData = new GameSettingsData();
		public TutorialData TutorialData = new TutorialData();
		public string ActiveMissionID;
		public string LastPlayedMissionID;
		public DuelData ActiveDuelData;
		public List<WatchdogItem> WatchdogItems = new List<WatchdogItem>();
		public List<RevengedMailData> RevengedMails = new List<RevengedMailData>();
		public BragData BragData = new BragData();
		public string nickname;
		public bool nicknameChanged;
		/// <summary>PvP event score (attack points).</summary>
		public int AP;
		public int pvpWinPoints;
		public int consecutivePvpFinds;
		public int consecutiveWins;
		public int LoseCount;
		public bool isFullEngergyCVAViewed;
		public bool RatedOrDenied;
		public DateTime lastRequestTime;
	}

	public class PlayerData
	{
		public int EnergyBars;
		public int Experience;
		public int IAPsPurchased;
		public float RealMoneySpent;
		/// <summary>Third currency accrued at the base and not collected yet.</summary>
		public int SupplyCount;
		public int Wins;
		public int Loses;
		public DateTime LastEnergyWaistOrRestore;
		public DateTime LastTimeOfCollectSupply;
		public DateTime LastLeaderboardSync;
		/// <summary>Until then the base cannot be attacked.</summary>
		public DateTime pvpUnBlockTime;
		public DateTime baseAttackedMaxTimeOfFinish;
		/// <summary>Ids of completed missions of the first format; see GameStateVersioning.</summary>
		public List<string> CompletedMissions;
		public List<CompletedMissionData> CompletedMissions_02 = new List<CompletedMissionData>();
		public List<string> PendingVIPEventRewards = new List<string>();
		public List<string> GivenVIPEventRewards = new List<string>();
		public string CurrentVIPEventId;
		public int CurrentVIPEventHCSpent;
		public string CurrentEventName;
		public List<string> ActiveLeaderboards = new List<string>();
		/// <summary>Progress of each achievement id.</summary>
		public Dictionary<string, int> Achievements = new Dictionary<string, int>();
	}

	public class GameSettingsData
	{
		public bool MusicEnabled = true;
		public bool SoundsEnabled = true;
		public bool NotificationsEnabled = true;
		/// <summary>0 low, 1 medium, 2 high.</summary>
		public int SensivityLevel = 1;
	}

	/// <summary>
	/// The last defended attack the player may answer with a brag mail.
	/// </summary>
	public class BragData
	{
		public string opponentId;
		public string mailId;

		public void Reset()
		{
			opponentId = null;
			mailId = null;
		}

		public bool IsEmpty()
		{
			return string.IsNullOrEmpty(opponentId);
		}
	}

	public class TutorialData
	{
		/// <summary>The tutorial steps in the order they are played.</summary>
		public enum Step
		{
			Mission_001,
			Mission_002,
			Mission_003,
			Mission_004,
			Mission_005,
			Mission_1001,
			PVP,
			Interim,
			Collect,
			Complete,
			Completed
		}

		public Step step;

		public bool InProgress()
		{
			return step != Step.Completed;
		}

		/// <summary>PvP finds and fights cost nothing while the tutorial runs.</summary>
		public bool PVPIsFree()
		{
			return InProgress();
		}
	}
}

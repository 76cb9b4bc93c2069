namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Switches the tutorial steps set to lock or hide parts of the menu and the mission.
	/// </summary>
	public static class TutorialProps
	{
		public static bool InProgress;

		public static bool HomeLocked;
		public static bool StoreLocked;
		public static bool BaseUpgradeLocked;
		public static bool SocialLocked;
		public static bool PvPLocked;
		public static bool CampaignLocked;
		public static bool CollectSupplyPromotionLocked;
		public static bool HideWeaponUpgrade;
		public static bool BankDisabled;
		public static bool IgnoreEnergyButton;
		public static bool PVPIsFree;

		public static bool IgnoreItemConsuming;
		public static bool DisableMissionTimer;
		public static bool IgnoreMissionTimer;
		public static bool MissionFinishedByTutorial;
		public static bool SkipMissionObjectiveAtStart;
		public static bool HideForfeitInPause;
	}
}

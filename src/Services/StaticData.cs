namespace Services
{
	/// <summary>
	/// Values kept for the session between screens: the last mission's outcome, the current PvP
	/// opponent's name, and which one-time popups were shown since. Restart clears them.
	/// </summary>
	public class StaticData : Service
	{
		public const int MAX_PLAYERS_IN_LEADERBOARD = 100;

		public bool LastMissionCompleted { get; set; }
		public bool MapChangesShowed { get; set; }
		public bool RateMeShowed { get; set; }
		public bool NewAttackBattleLogShowed { get; set; }
		public string OpponentName { get; set; }

		public int MaxPlayersInLeaderboard
		{
			get
			{
				return MAX_PLAYERS_IN_LEADERBOARD;
			}
		}

		public void Restart()
		{
			LastMissionCompleted = false;
			MapChangesShowed = false;
			RateMeShowed = false;
			NewAttackBattleLogShowed = false;
			OpponentName = null;
		}
	}
}

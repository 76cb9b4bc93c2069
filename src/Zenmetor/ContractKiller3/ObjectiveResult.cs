namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// How a mission's objective ended; kept as an int in PlayerPrefs.
	/// </summary>
	public enum ObjectiveResult
	{
		None,
		Forfeit,
		PlayerDied,
		TimerExpired,
		BombExploded,
		BossKilled,
		AllEnemiesKilled,
		LastNodeReached,
		AllBombsPlanted,
		AllObjectsDestroyed,
		ObjectsDestroyedWithTotalPrice,
		CheatWin,
		WrongTargetKilled,
		WrongWayKilled
	}
}

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What the HUD shows: normal play, a thrown or fired special weapon, or a final sequence.
	/// </summary>
	public enum HUDState
	{
		Normal,
		KnifeThrowing,
		LawRocketShooting,
		FinalSequence,
	}

	/// <summary>
	/// The player camera's view.
	/// </summary>
	public enum ViewType
	{
		ThirdPerson,
		FirstPerson,
		Zoom,
	}
}

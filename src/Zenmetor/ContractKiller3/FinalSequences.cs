namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The mission was won: the scene holds for a moment.
	/// </summary>
	public class EndSequence : FinalSequence
	{
		public float Duration = 2f;

		public static EndSequence Create()
		{
			return CreateOnController<EndSequence>();
		}

		public override void StartSequence()
		{
			StartTimed(Duration);
		}
	}

	/// <summary>
	/// The mission was lost, by death or otherwise (time out, wrong target).
	/// </summary>
	public class PlayerFailSequence : FinalSequence
	{
		public float Duration = 2f;

		public bool PlayerDied { get; private set; }

		public static PlayerFailSequence Create(bool playerDied)
		{
			var sequence = CreateOnController<PlayerFailSequence>();
			sequence.PlayerDied = playerDied;
			return sequence;
		}

		public override void StartSequence()
		{
			GameplayController.PlayerController.PlayerCameraController.SetControl(false);
			StartTimed(Duration);
		}
	}

	/// <summary>
	/// The intel was taken in an open mission: the scene fades to black.
	/// </summary>
	public class IntelCutsceneSequence : FinalSequence
	{
		public float Duration = 2f;

		public static IntelCutsceneSequence Create()
		{
			return CreateOnController<IntelCutsceneSequence>();
		}

		public override void StartSequence()
		{
			var fade = gameObject.AddComponent<FadeToBlackController>();
			fade.Init();
			fade.Fade(null, true, Duration);
			StartTimed(Duration);
		}
	}

	/// <summary>
	/// A PvP win on a base with a safe: the safe opens.
	/// </summary>
	public class PVPWinSequence : FinalSequence
	{
		public float Duration = 2f;

		PVPSafeController _safe;

		public static PVPWinSequence Create(PVPSafeController safe)
		{
			var sequence = CreateOnController<PVPWinSequence>();
			sequence._safe = safe;
			return sequence;
		}

		public override void StartSequence()
		{
			_safe.Open();
			StartTimed(Duration);
		}
	}
}

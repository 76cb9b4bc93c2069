namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// A gun turret; it counts as a significant enemy only once it has been alerted (has fired).
	/// </summary>
	public class SentryGun : BaseAIUnit
	{
		public bool WasAlerted { get; private set; }

		protected override void Awake()
		{
			IsHuman = false;
			base.Awake();
		}

		protected override void Shoot()
		{
			WasAlerted = true;
			base.Shoot();
		}
	}
}

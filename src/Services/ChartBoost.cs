using Zenmetor.Plugins.AAds;

namespace Services
{
	/// <summary>
	/// Asks ChartBoost for its interstitial when the game starts and each time it comes back from
	/// the background.
	/// </summary>
	public class ChartBoost : Service
	{
		public const string Location = "Startup";

		public override void StartUp()
		{
			base.StartUp();
			AAds.ChartBoost.ShowInterstitial(Location);
		}

		public override void OnApplicationPause(bool pause)
		{
			base.OnApplicationPause(pause);
			if (!pause)
			{
				AAds.ChartBoost.ShowInterstitial(Location);
			}
		}
	}
}

using Zenmetor.Plugins.ACustomerSupport;

namespace Services
{
	/// <summary>
	/// Reports the player's spending to the help-desk SDK, which ranks support requests by it.
	/// </summary>
	public class HelpShift : Service
	{
		public const string RevenueSource = "iap";

		public void TrackRevenueInUSD(float usd)
		{
			CustomerSupport.TrackRevenueInUsd(RevenueSource, (decimal)usd);
		}
	}
}

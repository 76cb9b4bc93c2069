namespace Services
{
	/// <summary>
	/// Sends the purchase and tutorial events of the Nanigans attribution SDK.
	/// </summary>
	public class Nanigans : Service
	{
		public void Purchase(string productId, float usd)
		{
			AStats.Nanigans.TrackEvent("purchase", productId, usd.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		public void TutorialComplete()
		{
			AStats.Nanigans.TrackEvent("user", "tutorial_complete", string.Empty);
		}
	}
}

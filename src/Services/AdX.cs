namespace Services
{
	/// <summary>
	/// Sends the conversion events of the AdX attribution SDK.
	/// </summary>
	public class AdX : Service
	{
		public void Purchase(decimal price, string currency)
		{
			Zenmetor.Plugins.AStats.AdX.SendEvent("Sale", price.ToString(System.Globalization.CultureInfo.InvariantCulture), currency);
		}

		public void TutorialComplete()
		{
			Zenmetor.Plugins.AStats.AdX.SendEvent("TutorialComplete", string.Empty, string.Empty);
		}
	}
}

using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Identifiers of the game on the back end and on the partner SDKs. The endpoint names the back-end
/// environment; stage keys are used on TEST3, and partner zone ids end in "_" plus the endpoint.
/// </summary>
public class IDs
{
	public enum EndPoint
	{
		TEST3,
		LIVE
	}

	public EndPoint telbeToEndPoint = EndPoint.LIVE;
	public string cgsBuildTag = string.Empty;
	public string cgsCode = "cgs";
	public string gameCode = "game";
	public string adColonyAppID = "adcolony_app";
	public string adColonyZoneID = "adcolony_zone";
	public string flurryAdsApiKey = "flurry_ads_key";
	public string flurryAdsSpaceName = "flurry_ads_space";
	public string trialPayIntegrationCode = "trialpay_code";
	public string leaderboardReferenceName = "CONTRACTKILLER3_BOARD_LIFETIME";
	public string SecretInfoText = "LID_SECRET_TEXT";

	/// <summary>
	/// The zone id meant for the current endpoint, or an empty string if none is.
	/// </summary>
	public string FindEndPointZoneId(IEnumerable<string> zoneIds)
	{
		string suffix = "_" + telbeToEndPoint.ToString().ToLower();
		return zoneIds.FirstOrDefault(z => z.ToLower().EndsWith(suffix)) ?? string.Empty;
	}
}

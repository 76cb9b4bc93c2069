using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Where a client too old for the server gets its update.
	/// </summary>
	public static class ForcedUpdate
	{
		public static string GetUpdateURL()
		{
			return RefUtils.GetString(Env.play.reference, "url_update");
		}
	}
}

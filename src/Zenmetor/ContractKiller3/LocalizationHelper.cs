using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The localized start, pause and result messages of a mission objective. The string ids are
	/// "LID_OBJECTIVE_" plus the objective's name and "_START", "_PAUSE" or "_RESULT".
	/// </summary>
	public static class LocalizationHelper
	{
		public static string ToLocalizedStringStartMessage(ObjectiveType objective)
		{
			return Strings.GetString("LID_OBJECTIVE_" + objective.ToString().ToUpperInvariant() + "_START");
		}

		public static string ToLocalizedStringPauseMessage(ObjectiveType objective)
		{
			return Strings.GetString("LID_OBJECTIVE_" + objective.ToString().ToUpperInvariant() + "_PAUSE");
		}

		public static string ToLocalizedStringResultMessage(this ObjectiveType objective)
		{
			return Strings.GetString("LID_OBJECTIVE_" + objective.ToString().ToUpperInvariant() + "_RESULT");
		}
	}
}

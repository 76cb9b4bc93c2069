/*
 * Opens the dialog telling the hard currency received; the message carries amount and onClose runs
 * after OK.
 */
using System;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells how much hard currency the player got.
	/// </summary>
	public class HardCurrencyDialog : MessageDialog
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/HardCurrencyDialog";

		public static HardCurrencyDialog Create(int amount, Action onClose)
		{
			// "n0" adds group separators and no decimals, so 12500 shows as 12,500 in English
			// cultures.
			var dialog = Open<HardCurrencyDialog>(RESOURCE_PATH, Strings.GetString("LID_HC_RECEIVED_TITLE"), Strings.GetStringFormat("LID_HC_RECEIVED_MESSAGE", amount.ToString("n0")), onClose);
			dialog.Init();
			return dialog;
		}
	}
}

/*
 * Opens the dialog confirming a purchase; its message holds the bought store item's localized
 * name.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Confirms an in-app purchase, naming the store item bought.
	/// </summary>
	public class IAPPurchaisedDialog : MessageDialog
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/IAPPurchaisedDialog";

		public static IAPPurchaisedDialog Create(string storeItemId)
		{
			// The id is looked up among store item rows; with no close action, OK only closes the
			// dialog.
			string name = Env.play.GetLocalizedName(Env.play.reference.Get<StoreItemRef>(storeItemId));
			var dialog = Open<IAPPurchaisedDialog>(RESOURCE_PATH, Strings.GetString("LID_IAP_PURCHASED_TITLE"), Strings.GetStringFormat("LID_IAP_PURCHASED_MESSAGE", name), null);
			dialog.Init();
			return dialog;
		}
	}
}

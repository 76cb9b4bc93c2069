namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A network error to show: texts, the kind of dialog and a technical note for the log.
	/// </summary>
	public class NetworkErrorDesc
	{
		public string caption;
		public string message;
		public string printoutUI;
		public ErrorDialogType dialogType;
	}
}

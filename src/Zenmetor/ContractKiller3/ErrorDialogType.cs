namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What the network error dialog offers, and so what its button does.
	/// </summary>
	public enum ErrorDialogType
	{
		First,
		Retry,
		Restart,
		RetryOrClose,
		Close,
		Update
	}
}
